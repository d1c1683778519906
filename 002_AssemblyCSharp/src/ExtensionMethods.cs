/*
 * Builds slash-separated hierarchy paths: a Transform walks up through its parents, for example
 * "/Root/Child", and a Component adds its type name after its transform's path.
 */
using UnityEngine;

public static class ExtensionMethods {
    public static string GetPath( this Transform current ) {
        if( current.parent == null )
            return "/" + current.name;
         return current.parent.GetPath() + "/" + current.name;
     }
     public static string GetPath( this Component component ) {
        return component.transform.GetPath() + "/" + component.GetType().ToString();
     }
}
