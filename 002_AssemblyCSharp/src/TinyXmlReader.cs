/*
 * Scans an XML string forward one tag at a time, with no attributes, entities or tree. Each Read
 * sets tagName and isOpeningTag; for opening tags it also sets content to the trimmed text up to
 * the next '<', while closing tags leave content unchanged. Read(endingTag) returns false at the
 * closing tag of that name, which lets callers loop until their element ends.
 */
using UnityEngine;
using System;

public class TinyXmlReader
{
    private string xmlString = string.Empty;
    public string tagName = string.Empty;
    public string content = string.Empty;
    private int idx;
    public bool isOpeningTag;

    public TinyXmlReader(string newXmlString)
    {
        xmlString = newXmlString;
    }

	private int IndexOf(char _c, int _i)
	{
		for(int i=_i; i<xmlString.Length; i++)
		{
			if (xmlString[i] == _c)
			{
				return i;
			}
		}
		return -1;
	}
	
	
    /// <summary>
    /// Example: on "&lt;key&gt;a&lt;/key&gt;" the first call gives opening "key" with content "a"
    /// and leaves idx on the first '&gt;'; the next gives closing "key". A space ends the tag name,
    /// so "&lt;item id=1&gt;" reads as "item". Once no '&lt;' is left, idx becomes -1 and every
    /// later call returns false.
    /// </summary>
    public bool Read()
    {       
		if (idx > -1)
		{
			idx = xmlString.IndexOf("<", idx);
		}
        if (idx == -1) return false;
        idx++;
		
		var endOfTag = IndexOf('>', idx);
		var endOfTagName = IndexOf(' ', idx);
		
        if (endOfTagName == -1 || endOfTag < endOfTagName)
            endOfTagName = endOfTag;
        if (endOfTag == -1) return false;
        tagName = xmlString.Substring(idx, endOfTagName - idx);
        idx = endOfTag;
        if (tagName.StartsWith("/"))
        {
            isOpeningTag = false;
            tagName = tagName.Remove(0, 1);
        }
        else
        {
            isOpeningTag = true;
        }
        if (isOpeningTag)
        {
            var endOfContentTag = xmlString.IndexOf("<", idx);
            if (endOfContentTag == -1) return false;
            content = xmlString.Substring(idx + 1, endOfContentTag - idx - 1);
            content = content.Trim();
        }
        return true;
    }

    public bool Read(string endingTag)
    {
        var hasRead = Read();
        if (tagName == endingTag && !isOpeningTag)
            hasRead = false;
        return hasRead;
    }
}
