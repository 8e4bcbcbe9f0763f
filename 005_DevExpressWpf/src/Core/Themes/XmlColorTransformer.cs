/*
 * Converts colors in a XAML resource dictionary document between literal values such as
 * "#FF112233" and shared resources whose keys carry the color in their name, such as
 * BaseColor#FF112233 or BaseBrush#FF112233. ExtractBaseDictionary reads those Base entries from
 * the root ResourceDictionary into a table keyed by "{DynamicResource …}" strings, and
 * RemoveBaseDictionary deletes them. ParseElement then walks every element, and ParseAttributes
 * hands each color or brush attribute to GetReplacementValue, which acts according to the static
 * currentOperation. AddBaseDictionary writes the table back as Color and SolidColorBrush elements.
 * Each public entry point resets the shared static fields before its walk, so calls must not
 * overlap.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Collections;
using System.Windows.Controls;

namespace DevExpress.Wpf.Core.Themes {
	public class XmlColorTransformer {
		/// <summary>
		/// Selects what GetReplacementValue does with each color or brush attribute during a walk.
		/// </summary>
		protected enum OperationType {
			InlineColors,
			ExtractColors,
			Validate,
		}
		/// <summary>
		/// Used as sets: the values are null and only the keys are looked up. Attribute and setter
		/// property names are matched on their last dotted segment.
		/// </summary>
		static readonly Hashtable assignedColorAttributeNamesList;
		static readonly Hashtable assignedBrushAttributeNamesList;
		/// <summary>
		/// Maps link strings such as "{DynamicResource BaseColor#FF112233}" to color text such as
		/// "#FF112233".
		/// </summary>
		protected static Hashtable baseDictionaryCore;
		/// <summary>
		/// Filled only in Validate mode, with tables supplied by the caller of GetItems.
		/// </summary>
		protected static Hashtable nativeItemsCore;
		protected static Hashtable linkItemsCore;
		protected static OperationType currentOperation;
		/// <summary>
		/// The element ParseAttributes works on. ParseElement moves it as it recurses.
		/// </summary>
		static XmlNode currentXmlNode = null;
		static int inlineColorCount = 0;
		static int extractColorCount = 0;
		protected static XmlNode findResourcesSection(XmlNode rootNode) {
			// Any other root makes every caller treat the document as having no resources section.
			return (rootNode.Name == "ResourceDictionary") ? rootNode : null;
		}
		static XmlColorTransformer() {
			assignedColorAttributeNamesList = new Hashtable();
			assignedColorAttributeNamesList.Add("Color", null);
			assignedBrushAttributeNamesList = new Hashtable();
			assignedBrushAttributeNamesList.Add("Fill", null);
			assignedBrushAttributeNamesList.Add("Background", null);
			assignedBrushAttributeNamesList.Add("Foreground", null);
			assignedBrushAttributeNamesList.Add("BorderBrush", null);
			assignedBrushAttributeNamesList.Add("Stroke", null);
		}
		static bool AddBaseDictionary(XmlDocument xmlDocument) {
			XmlNode resourcesSection = findResourcesSection(xmlDocument.DocumentElement);
			if(resourcesSection == null) return false;
			XmlNode mergedDictionariesSection = null;
			if(resourcesSection["ResourceDictionary.MergedDictionaries"] != null) {
				mergedDictionariesSection = resourcesSection["ResourceDictionary.MergedDictionaries"];
			}
			IDictionaryEnumerator en = baseDictionaryCore.GetEnumerator();
			while(en.MoveNext()) {
				// Each new node goes straight after MergedDictionaries, or at the very front.
				// Entries therefore end up in reverse enumeration order, and the brushes, inserted
				// in the second loop, come before all the colors.
				if(((string)en.Key).Contains("BaseColor")) {
					XmlAttribute xamlKeyAttribute = xmlDocument.CreateAttribute("x:Key", "http://schemas.microsoft.com/winfx/2006/xaml");
					xamlKeyAttribute.Value = ExtractLinkResourceKey((string)en.Key);
					XmlNode colorNode = xmlDocument.CreateElement("Color", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
					colorNode.Attributes.Append(xamlKeyAttribute);
					XmlNode colNode = xmlDocument.CreateTextNode((string)en.Value);
					colorNode.AppendChild(colNode);
					if(mergedDictionariesSection != null) {
						resourcesSection.InsertAfter(colorNode, mergedDictionariesSection);
					} else {
						resourcesSection.InsertBefore(colorNode, resourcesSection.FirstChild);
					}
				}
			}
			en.Reset();
			while(en.MoveNext()) {
				if(((string)en.Key).Contains("BaseBrush")) {
					XmlAttribute xamlKeyAttribute = xmlDocument.CreateAttribute("x:Key", "http://schemas.microsoft.com/winfx/2006/xaml");
					xamlKeyAttribute.Value = ExtractLinkResourceKey((string)en.Key);
					XmlNode colorNode = xmlDocument.CreateElement("SolidColorBrush", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
					colorNode.Attributes.Append(xamlKeyAttribute);
					XmlAttribute colorValueAttribute = xmlDocument.CreateAttribute("Color");
					colorValueAttribute.Value = (string)en.Value;
					colorNode.Attributes.Append(colorValueAttribute);
					if(mergedDictionariesSection != null) {
						resourcesSection.InsertAfter(colorNode, mergedDictionariesSection);
					} else {
						resourcesSection.InsertBefore(colorNode, resourcesSection.FirstChild);
					}
				}
			}
			return true;
		}
		static void AppendTableToResourceDictionary(Hashtable ht, ResourceDictionary rd) {
			IDictionaryEnumerator en = ht.GetEnumerator();
			while(en.MoveNext()) {
				string key = ExtractLinkResourceKey((string)en.Key);
				// Keys that rd already holds keep their existing values.
				if(rd.Contains(key)) continue;
				// Keys containing BaseColor become Color values; every other key becomes a
				// SolidColorBrush.
				if(key.Contains("BaseColor")) {
					rd.Add(key, (Color)ColorConverter.ConvertFromString((string)en.Value));
					continue;
				}
				rd.Add(key, new SolidColorBrush((Color)ColorConverter.ConvertFromString((string)en.Value)));
			}
		}
		/// <summary>
		/// Returns false when rd is null or the root is not a ResourceDictionary. Entries that fail
		/// IsItemValid are dropped, so ColorConverter later only sees values that have already
		/// parsed once.
		/// </summary>
		public static bool AppendBaseDictionaryToResourceDictionary(XmlDocument xmlDocument, ResourceDictionary rd) {
			if(rd == null) return false;
			Hashtable h = ExtractBaseDictionary(xmlDocument);
			if(h == null) return false;
			Hashtable validatedHash = new Hashtable();
			IDictionaryEnumerator en = h.GetEnumerator();
			while(en.MoveNext()) {
				if(IsItemValid((string)en.Key, (string)en.Value)) {
					validatedHash.Add(en.Key, en.Value);
				}
			}
			AppendTableToResourceDictionary(validatedHash, rd);
			return true;
		}
		static bool IsLinkItem(string value) {
			return (value.Contains("{DynamicResource BaseColor") || value.Contains("{DynamicResource BaseBrush"));
		}
		static string ExtractLinkResourceKey(string link) {
			if(!IsLinkItem(link)) return string.Empty;
			// For "{DynamicResource BaseColor#FF112233}", the last space is at 16. Substring(17,
			// 36 − 16 − 2 = 18) gives "BaseColor#FF112233" and drops the closing brace.
			int nameStart = link.LastIndexOf(' ');
			return link.Substring(nameStart + 1, link.Length - nameStart - 2);
		}
		static bool IsColor(string value) {
			try {
				// Any exception thrown by the converter counts as "not a color".
				ColorConverter.ConvertFromString(value);
			} catch {
				return false;
			}
			return true;
		}
		static string ExtractLinkValue(string link) {
			// "{DynamicResource BaseColor#FF112233}" gives "#FF112233". Every "}" in the string is
			// removed, not only the last one.
			if(link.Contains("{DynamicResource BaseColor")) {
				return link.Replace("{DynamicResource BaseColor", string.Empty).Replace("}", string.Empty);
			}
			if(link.Contains("{DynamicResource BaseBrush")) {
				return link.Replace("{DynamicResource BaseBrush", string.Empty).Replace("}", string.Empty);
			}
			return string.Empty;
		}
		public static bool ExtractColors(XmlDocument xmlDocument, ref bool isNoChanges) {
			isNoChanges = true;
			Hashtable h = ExtractBaseDictionary(xmlDocument);
			// A root that is not a ResourceDictionary is reported as success with no changes.
			if(h == null) return true;
			if(!RemoveBaseDictionary(xmlDocument)) return true;
			// Starting from an empty table means the rebuilt base dictionary holds only links
			// still used in the document plus newly extracted literals; unused entries disappear.
			baseDictionaryCore = new Hashtable();
			RemoveBaseDictionary(xmlDocument);
			currentOperation = OperationType.ExtractColors;
			currentXmlNode = xmlDocument.DocumentElement;
			extractColorCount = 0;
			if(!ParseElement()) return false;
			if(!AddBaseDictionary(xmlDocument)) return false;
			// The result counts as unchanged only if the rebuilt table has exactly the same
			// key/value pairs as the original and no literal was replaced.
			if(baseDictionaryCore.Count == h.Count) {
				IDictionaryEnumerator en = baseDictionaryCore.GetEnumerator();
				while(en.MoveNext()) {
					if(!h.ContainsKey(en.Key) || (string)h[en.Key] != (string)en.Value) {
						isNoChanges = false;
						break;
					}
				}
			} else {
				isNoChanges = false;
			}
			isNoChanges = isNoChanges && (extractColorCount == 0);
			return true;
		}
		/// <summary>
		/// For example, the link "{DynamicResource BaseColor#FF112233}" is valid with the value
		/// "#FF112233". With "#FF000000" it is not valid, even though that is a color, because the
		/// value must match the color in the name.
		/// </summary>
		public static bool IsItemValid(string link, string value) {
			return IsLinkItem(link) && IsColor(value) && (ExtractLinkValue(link) == value);
		}
		public static bool GetItems(XmlDocument xmlDocument, Hashtable baseDictionary, Hashtable linkItems, Hashtable nativeItems) {
			// The caller's tables must not be null. baseDictionary.Add throws on any key the
			// caller's table already holds.
			if(baseDictionary == null || linkItems == null || xmlDocument == null || nativeItems == null) return false;
			baseDictionaryCore = ExtractBaseDictionary(xmlDocument);
			if(baseDictionaryCore == null) return false;
			linkItemsCore = linkItems;
			nativeItemsCore = nativeItems;
			// The base entries are removed and then re-added, so the document comes back with them
			// regrouped at the top. The walk itself changes no attributes, because Validate never
			// returns a replacement.
			if(!RemoveBaseDictionary(xmlDocument)) return false;
			currentOperation = OperationType.Validate;
			currentXmlNode = xmlDocument.DocumentElement;
			ParseElement();
			if(!AddBaseDictionary(xmlDocument)) return false;
			IDictionaryEnumerator en = baseDictionaryCore.GetEnumerator();
			while(en.MoveNext()) {
				baseDictionary.Add(en.Key, en.Value);
			}
			return true;
		}
		static Hashtable ExtractBaseDictionary(XmlDocument xmlDocument) {
			XmlNode resourcesSection = findResourcesSection(xmlDocument.DocumentElement);
			if(resourcesSection == null) return null;
			Hashtable h = new Hashtable();
			foreach (XmlNode node in resourcesSection) {
				if(node.NodeType != XmlNodeType.Element) continue;
				XmlAttribute xamlKeyAttribute = node.Attributes["x:Key"];
				if(xamlKeyAttribute == null) continue;
				// BaseColor is tested first, so a key containing both words is read as a color. A
				// Color element's value is its first child's text. A BaseBrush element without a
				// Color attribute is skipped.
				if(xamlKeyAttribute.Value.Contains("BaseColor")) {
					h.Add("{DynamicResource " + xamlKeyAttribute.Value + "}", node.FirstChild.Value.Clone());
				} else if(xamlKeyAttribute.Value.Contains("BaseBrush") && node.Attributes["Color"] != null) {
					h.Add("{DynamicResource " + xamlKeyAttribute.Value + "}", node.Attributes["Color"].Value.Clone());
				}
			}
			return h;
		}
		static string GetBrushLink(string c) {
			return "{DynamicResource BaseBrush" + c + "}";
		}
		static string GetColorLink(string c) {
			return "{DynamicResource BaseColor" + c + "}";
		}
		static bool RemoveBaseDictionary(XmlDocument xmlDocument) {
			XmlNode resourcesSection = findResourcesSection(xmlDocument.DocumentElement);
			if(resourcesSection == null) return false;
			XmlNode nodeToRemove = null;
			foreach (XmlNode node in resourcesSection) {
				// Each matching node is detached only after the enumerator has moved on to the
				// next sibling. The last match is removed after the loop.
				if(nodeToRemove != null) {
					resourcesSection.RemoveChild(nodeToRemove);
					nodeToRemove = null;
				}
				if(node.NodeType != XmlNodeType.Element) continue;
				XmlAttribute xamlKeyAttribute = node.Attributes["x:Key"];
				if(xamlKeyAttribute == null || (!xamlKeyAttribute.Value.Contains("BaseColor") && !xamlKeyAttribute.Value.Contains("BaseBrush"))) continue;
				nodeToRemove = node;
			}
			if(nodeToRemove != null) resourcesSection.RemoveChild(nodeToRemove);
			return true;
		}
		/// <summary>
		/// The base entries are removed and not written back. Each link is replaced by the color
		/// encoded in its own name, not by the value stored in the removed dictionary.
		/// </summary>
		public static bool InlineColors(XmlDocument xmlDocument, ref bool isNoChanges) {
			isNoChanges = true;
			Hashtable h = ExtractBaseDictionary(xmlDocument);
			if(h == null) return true;
			if(!RemoveBaseDictionary(xmlDocument)) return true;
			// A document that had any base entries counts as changed, even if no attribute is
			// rewritten.
			isNoChanges = (h.Count == 0);
			inlineColorCount = 0;
			currentOperation = OperationType.InlineColors;
			currentXmlNode = xmlDocument.DocumentElement;
			if(!ParseElement()) return false;
			isNoChanges = isNoChanges && (inlineColorCount == 0);
			return true;
		}
		protected static bool ParseElement() {
			// The recursive calls overwrite currentXmlNode, so the children are enumerated from
			// this saved copy. ParseAttributes runs first, while currentXmlNode still points at
			// this element.
			XmlNode saveCurrentXmlNode = currentXmlNode;
			ParseAttributes();
			foreach (XmlNode node in saveCurrentXmlNode.ChildNodes) {
				if(node.NodeType == XmlNodeType.Element) {
					currentXmlNode = node;
					ParseElement();
				}
			}
			return true;
		}
		protected static string ExtractLastSingleElementName(string complexElementName) {
			int lastIndex = complexElementName.LastIndexOf('.');
			// With no dot, LastIndexOf returns −1 and the Substring below keeps the whole name.
			// "Control.Foreground" has its dot at 7, so Substring(8, 10) gives "Foreground".
			if(lastIndex == 0) {
				return complexElementName;
			}
			return complexElementName.Substring(lastIndex + 1, complexElementName.Length - lastIndex - 1);
		}
		protected static bool ParseAttributes() {
			// These flags are local to one element. A Setter's Value is only rewritten if its
			// Property attribute comes earlier in attribute order.
			bool isStyleSetterColor = false;
			bool isStyleSetterBrush = false;
			foreach (XmlAttribute xmlAttribute in currentXmlNode.Attributes) {
				switch (xmlAttribute.Name) {
					case "Property":
						if(ExtractLastSingleElementName(currentXmlNode.Name) == "Setter") {
							if(assignedColorAttributeNamesList.ContainsKey(ExtractLastSingleElementName(xmlAttribute.Value))) {
								isStyleSetterColor = true;
							}
							if(assignedBrushAttributeNamesList.ContainsKey(ExtractLastSingleElementName(xmlAttribute.Value))) {
								isStyleSetterBrush = true;
							}
						}
						break;
					case "Value":
						if(isStyleSetterColor) {
							// For example, Property="Control.Background" with Value="#FF112233"
							// becomes "{DynamicResource BaseBrush#FF112233}" in ExtractColors
							// mode.
							string value = GetReplacementValue(xmlAttribute.Value, GetColorLink(xmlAttribute.Value));
							if(value.Length != 0) xmlAttribute.Value = value;
						}
						if(isStyleSetterBrush) {
							string value = GetReplacementValue(xmlAttribute.Value, GetBrushLink(xmlAttribute.Value));
							if(value.Length != 0) xmlAttribute.Value = value;
						}
						break;
					default:
						// Covers attached names too: "TextElement.Foreground" is treated as
						// Foreground. The Color attribute of a SolidColorBrush also passes through
						// here.
						if(assignedColorAttributeNamesList.ContainsKey(ExtractLastSingleElementName(xmlAttribute.Name))) {
							string value = GetReplacementValue(xmlAttribute.Value, GetColorLink(xmlAttribute.Value));
							if(value.Length != 0) xmlAttribute.Value = value;
						}
						if(assignedBrushAttributeNamesList.ContainsKey(ExtractLastSingleElementName(xmlAttribute.Name))) {
							string value = GetReplacementValue(xmlAttribute.Value, GetBrushLink(xmlAttribute.Value));
							if(value.Length != 0) xmlAttribute.Value = value;
						}
						break;
				}
			}
			return true;
		}
		static bool IsResourceMissing(string value) {
			if(ExtractLinkResourceKey(value) == string.Empty) return false;
			return !baseDictionaryCore.Contains(value);
		}
		/// <summary>
		/// Returns the new attribute text, or "" to leave the attribute as it is. link is the
		/// BaseColor or BaseBrush link built from oldValue.
		/// </summary>
		protected static string GetReplacementValue(string oldValue, string link) {
			if(oldValue == null || oldValue.Length == 0) return "";
			switch (currentOperation) {
				case OperationType.InlineColors:
					if(IsLinkItem(oldValue)) {
						inlineColorCount++;
						return ExtractLinkValue(oldValue);
					}
					break;
				case OperationType.ExtractColors:
					if(IsLinkItem(oldValue)) {
						// An existing link is recorded with the color taken from its own name:
						// GetColorLink wraps it again, and ExtractLinkValue strips both prefixes
						// and braces. The attribute is kept as is.
						if(!baseDictionaryCore.ContainsKey(oldValue)) {
							baseDictionaryCore.Add(oldValue, ExtractLinkValue(link));
						}
					} else if(IsColor(oldValue)) {
						// Identical literals share one key, so the first value stored wins. The
						// counter still rises for every replacement.
						if(!baseDictionaryCore.ContainsKey(link)) {
							baseDictionaryCore.Add(link, oldValue);
						}
						extractColorCount++;
						return link;
					}
					break;
				case OperationType.Validate:
					// Records links and literal colors into the caller's tables without rewriting
					// anything. A literal is stored under the link it would get.
					if(IsLinkItem(oldValue) && !linkItemsCore.ContainsKey(oldValue)) {
						linkItemsCore.Add(oldValue, oldValue);
					} else if(IsColor(oldValue) && !nativeItemsCore.ContainsKey(link)) {
						nativeItemsCore.Add(link, oldValue);
					}
					break;
			}
			return "";
		}
	}
}
