using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>Class to help with loading and reading Xml files</summary>
public static class ZenmevelXML {
    /// <summary>
    /// Static scratch lists: every call that returns one returns the same instance, which the next
    /// call overwrites.
    /// </summary>
    private static readonly List<string> tempList_ZenmevelGetAllAttributeNames = new List<string>();
    private static readonly List<string> tempList_StartRememberingRequestedAttributeNames = new List<string>();
    private static bool rememberingRequestedAttributeNames = false;


    /// <summary>Load XML from a specific path</summary>
    public static XmlElement ZenmevelLoadRootElement(string Filepath) {
        if (Filepath == null || Filepath == "")
            return null; //Should never get here, because it wouldn't exist
        
        XmlDocument xmlDocument = null;
        XmlElement xmlRoot = null;
        try {
            xmlDocument = new XmlDocument();
            // A null resolver keeps the loader from fetching external DTDs or entities referenced
            // by the file.
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(Filepath);
            xmlRoot = xmlDocument.DocumentElement;
        } catch (Exception e) {
            ZenmevelDebugging.ZenmevelDebugLog(
                "ZenmevelXML::ZenmevelLoadRootElement(), error opening file " +
                Filepath + ":" + e.ToString(), Verbosity.Displayed);
            return null;
        }
        if (xmlRoot == null) {
            ZenmevelDebugging.ZenmevelDebugLog(
                "ZenmevelXML::ZenmevelLoadRootElement(), Missing root xml element in file " +
                Filepath, Verbosity.Displayed);
            return null;
        }
        return xmlRoot;
    }

    /// <summary>Get all of the child elements of a given Xml Element</summary>
    public static List<XmlElement> ZenmevelGetChildren(this XmlElement Element) {
        List<XmlElement> toReturn = new List<XmlElement>();
        // The cast to XmlElement throws if a child node is text or a comment, not an element.
        foreach (XmlElement child in Element.ChildNodes)
        {
            toReturn.Add( child );
        }
        return toReturn;
    }

    /// <summary>Get all of the child nodes of a given Xml Element with the same element name</summary>
    public static List<XmlElement> ZenmevelGetChildrenOfType(this XmlElement Element, string Type) {
        List<XmlElement> toReturn = new List<XmlElement>();
        if (Element.ChildNodes == null)
            return toReturn; //empty list
        // Same cast as ZenmevelGetChildren, so non-element children throw here too.
        foreach (XmlElement childNode in Element.ChildNodes) {
            if (childNode.Name == Type)
                toReturn.Add ( childNode );
        }

        return toReturn;
    }

    /// <summary>Gets the given Xml element attribute as a boolean</summary>
    public static bool ZenmevelGetAttributeAsBool(this XmlElement Element, string AttributeName) {
        return ZenmevelGetAttributeAsBool(Element, AttributeName, false);
    }

    /// <summary>Gets the given Xml element attribute as a boolean while also providing a default value</summary>
    public static bool ZenmevelGetAttributeAsBool(
            this XmlElement Element, string AttributeName, bool DefaultValue) {
        if (rememberingRequestedAttributeNames && 
                !tempList_StartRememberingRequestedAttributeNames.Contains(AttributeName))
            tempList_StartRememberingRequestedAttributeNames.Add(AttributeName);
        if (Element.HasAttribute(AttributeName)) {
            // Only the exact lowercase "true" and "false" match; anything else, such as "True",
            // gives the default.
            if (Element.GetAttribute(AttributeName) == "false")
                return false;
            if (Element.GetAttribute(AttributeName) == "true")
                return true;
        }
        return DefaultValue;
    }

    /// <summary>Gets the given Xml element attribute as a string</summary>
    public static string ZenmevelGetAttributeAsString(this XmlElement Element, string AttributeName) {
        return ZenmevelGetAttributeAsString(Element, AttributeName, "");
    }

    /// <summary>Gets the given Xml element attribute as a string while also providing a default value</summary>
    public static string ZenmevelGetAttributeAsString( this XmlElement Element, string AttributeName, string DefaultValue) {
            if (rememberingRequestedAttributeNames && 
                    !tempList_StartRememberingRequestedAttributeNames.Contains(
                            AttributeName))
                tempList_StartRememberingRequestedAttributeNames.Add(AttributeName);
            if (Element.HasAttribute(AttributeName))
                return Element.GetAttribute(AttributeName);
            return DefaultValue;
    }

    /// <summary>Gets the given Xml element attribute as an integer</summary>
    public static int ZenmevelGetAttributeAsInt(this XmlElement Element, string AttributeName) {
        return ZenmevelGetAttributeAsInt(Element, AttributeName, 0);
    }

    /// <summary>Gets the given Xml element attribute as an integer while also providing a default value</summary>
    public static int ZenmevelGetAttributeAsInt(
            this XmlElement Element, string AttributeName, int DefaultValue) {
        if (rememberingRequestedAttributeNames && 
                !tempList_StartRememberingRequestedAttributeNames.Contains(AttributeName))
            tempList_StartRememberingRequestedAttributeNames.Add(AttributeName);
        if (Element.HasAttribute(AttributeName)) {
            int toReturn;
            // A present but unparsable value falls back to the default rather than throwing.
            if (int.TryParse(Element.GetAttribute(AttributeName), out toReturn))
                return toReturn;
        }
        return DefaultValue;
    }

    /// <summary>Gets the given Xml element attribute as an enum</summary>
    public static T ZenmevelGetAttributeAsEnum<T>(this XmlElement Element, string AttributeName) {
        return ZenmevelGetAttributeAsEnum<T>(Element, AttributeName, default(T));
    }

    /// <summary>Gets the given Xml element attribute as an enum while also providing a default value</summary>
    public static T ZenmevelGetAttributeAsEnum<T>(
            this XmlElement Element, string AttributeName, T DefaultValue) {
        if (rememberingRequestedAttributeNames && 
                !tempList_StartRememberingRequestedAttributeNames.Contains(AttributeName))
            tempList_StartRememberingRequestedAttributeNames.Add(AttributeName);
        if (Element.HasAttribute(AttributeName)) {
            try {
                // Parsing ignores case; on failure the message names the attribute, not its bad
                // value.
                return (T)Enum.Parse(typeof(T), 
                        Element.GetAttribute(AttributeName), true);
            }
            catch {
                ZenmevelGUIManager.Instance.AddLocalMessage("Unknown " + typeof(T) + " '" + AttributeName + "'", ColorMath.LightRed);
                ZenmevelDebugging.ZenmevelDebugLog("Unknown " + typeof(T) + " '" + AttributeName + "'", Verbosity.Displayed);
            }
        }
        return DefaultValue;
    }

    ///<summary>Gets a list of attribute names that exist on this Xml element.</summary>
	public static List<string> ZenmevelGetAllAttributeNames(this XmlElement Element)
	{
		// Clearing here means a list returned earlier changes under its holder on the next call.
		tempList_ZenmevelGetAllAttributeNames.Clear();
		for ( int i = 0; i < Element.Attributes.Count; i++ )
			tempList_ZenmevelGetAllAttributeNames.Add( Element.Attributes[i].Name );

		return tempList_ZenmevelGetAllAttributeNames;
	}

    /// <summary>Turn the remembering mode of requested attribute names on</summary>
    public static void StartRememberingRequestedAttributeNames() {
        // Every typed getter records names while this mode is on, each name once, so a caller can
        // compare them with ZenmevelGetAllAttributeNames.
        tempList_StartRememberingRequestedAttributeNames.Clear();
        rememberingRequestedAttributeNames = true;
    }

    /// <summary>Turn the remembering mode of requested attribute names off</summary>
    public static List<string> GetRememberedRequestedAttributeNames() {
        // The returned list is the shared static one; StartRememberingRequestedAttributeNames
        // clears it later.
        rememberingRequestedAttributeNames = false;
        return tempList_StartRememberingRequestedAttributeNames;
    }
}
