using System.Collections.Generic;

// the lines of one section of a language file (Lang.section[])
[System.Serializable]
public struct LanguageTextStruct
{
    public List<string> text;
}
