/*
 * Inspector property attribute that carries a note and a type for the field it marks.
 */
using System;
using UnityEngine;

public class NotEditableAttribute : PropertyAttribute
{
    public string comment = string.Empty;
    public Type propertyType;

    public NotEditableAttribute(string comment, Type propertyType)
    {
        this.comment = comment;
        this.propertyType = propertyType;
    }
}
