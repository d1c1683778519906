/*
 * Holds one texture's name together with the log messages gathered for it.
 */
using System.Collections.Generic;

public class LoadTextureLogEntry
{
    public string TextureName;
    public List<string> LogMessages = new List<string>();
}
