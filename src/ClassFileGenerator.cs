/*
 * Generates C# source text for a class holding nested enums and writes it to disk, alongside a
 * small record type for a class file entry and some file helpers. GenerateEnumFileClass checks its
 * inputs, appends each enum through AddEnum and AddEnumItem to one StringBuilder, adds an optional
 * block-comment header in front and hands the text to IOUtils.WriteFile. IOUtils wraps System.IO
 * calls: it creates the target directory before a write, and returns false or null when a name is
 * empty or a file is absent.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class ClassFileDetails
{
    internal ClassFileDetails() { }

    internal ClassFileDetails(string setClassName, string setPath, DateTime setUpdateTime)
    {
        className = setClassName;
        path = FormatStringPath(setPath);
        updateTime = setUpdateTime;
    }

    public int OID { set; get; }
    public string className { set; get; }
    public string path { set; get; }
    public DateTime updateTime { set; get; }

    private string FormatStringPath(string path)
    {
        // Replace removes every ".meta" occurrence, not only a suffix: "Assets/A.cs.meta" becomes
        // "Assets/A.cs"; a null path throws.
        return path.Replace(".meta", string.Empty);
    }
}

public static class ClassFileGenerator
{
    // *******************************************************
    // Constants.
    // *******************************************************
    const string ENDL = "\n";

    // *******************************************************
    // Public Methods.
    // *******************************************************
    public static void GenerateEnumFileClass(string path, string className, string[] enumNames, List<string[]> enumContents, string headerText)
    {
        // enumNames and enumContents are paired by index, so their counts must match or nothing is
        // written.
        if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(className) || enumNames == null || enumContents == null || enumContents.Count != enumNames.Length)
        {
            return;
        }

        StringBuilder builder = new StringBuilder();
        builder.Append("public class " + className + " \n{\n");

        string enumName = null;
        string[] enumElements = null;
        for (int i = 0; i < enumNames.Length; ++i)
        {
            enumName = enumNames[i];
            enumElements = enumContents[i];
            // With className "Ids", enumNames ["Color"] and enumContents [["red","blue"]] the
            // output holds enum Color with RED = 0 and BLUE = 1 inside class Ids.
            AddEnum(builder, enumName, enumElements);
        }

        builder.Append("}\n");

        string header = string.Empty;
        if (!string.IsNullOrEmpty(headerText))
        {
            header = "/*\n" + headerText + "\n*/\n\n";
        }
        string content = header + builder.ToString();

        IOUtils.WriteFile(path, content);
    }

    // *******************************************************
    // Private Methods.
    // *******************************************************
    private static void AddEnum(StringBuilder sb, string enumName, string[] enumItems)
    {
        // An enum with no items is skipped without notice, so its name is absent from the
        // generated class.
        if (sb == null || string.IsNullOrEmpty(enumName) || enumItems == null || enumItems.Length <= 0)
        {
            return;
        }

        sb.Append("\n\tpublic enum " + enumName + " \n\t{\n");
        for (int i = 0; i < enumItems.Length; ++i)
        {
            AddEnumItem(sb, enumItems[i], i);
            // Commas go only between items, so the last item has no trailing comma.
            if (i < enumItems.Length - 1)
                sb.Append(",");
            sb.Append(ENDL);
        }
        sb.Append("\t}\n");
    }

    private static void AddEnumItem(StringBuilder sb, string id, int index)
    {
        // Names are upper-cased and each value is the item's position in the array, so reordering
        // items renumbers them; a null item throws.
        sb.AppendFormat("\t\t{0} = {1}", id.ToUpper(), index);
    }
}

public static class IOUtils
{
    public static bool ExistFile(string filename)
    {
        return File.Exists(filename);
    }

    public static bool ExistDirectory(string path)
    {
        return Directory.Exists(path);
    }

    public static string GetDirectoryName(string path)
    {
        return Path.GetDirectoryName(path);
    }
    public static string GetFileName(string path)
    {
        return Path.GetFileName(path);
    }

    public static void CreateDirectory(string path)
    {
        if (!string.IsNullOrEmpty(path) && !ExistDirectory(path))
        {
            Directory.CreateDirectory(path);
        }
    }

    public static bool WriteFile(string filename, byte[] data)
    {
        if (!string.IsNullOrEmpty(filename))
        {
            string directory = GetDirectoryName(filename);
            CreateDirectory(directory);
            // A bare name such as "out.txt" has an empty directory part, which fails this check,
            // so nothing is written and false is returned.
            if (ExistDirectory(directory))
            {
                File.WriteAllBytes(filename, data);
                return true;
            }
        }
        return false;
    }
    public static bool WriteFile(string filename, string data)
    {
        if (!string.IsNullOrEmpty(filename))
        {
            string directory = Path.GetDirectoryName(filename);
            CreateDirectory(directory);
            if (ExistDirectory(directory))
            {
                File.WriteAllText(filename, data);
                return true;
            }
        }
        return false;
    }

    public static byte[] ReadBinaryFile(string filename)
    {
        if (!string.IsNullOrEmpty(filename) && ExistFile(filename))
        {
            byte[] fileData = File.ReadAllBytes(filename);
            return fileData;
        }
        return null;
    }

    public static bool ReadTextFile(string filename, out string data)
    {
        data = string.Empty;
        if (!string.IsNullOrEmpty(filename) && ExistFile(filename))
        {
            // The file is read as ASCII, so characters outside that range are not kept as written;
            // data stays empty when false is returned.
            data = File.ReadAllText(filename, System.Text.Encoding.ASCII);
            return true;
        }
        return false;
    }

    public static string CombinePath(string path1, string path2)
    {
        return Path.Combine(path1, path2);
    }

    public static void DeleteFile(string filename)
    {
        if (ExistFile(filename))
        {
            File.Delete(filename);
        }
    }
}
