/*
 * Holds an HTTP response's headers as a Hashtable, plus its body text and raw bytes.
 */
using System.Collections;

public class BribetiaHTTPResponse 
{
    public Hashtable headers;
    public string text;
    public byte[] bytes;
}
