/*
 * Converts between the text and XML stored in layer files and the in-memory types. Tolerant
 * parsers turn strings and attributes into numbers and booleans, falling back to a caller's
 * default. Name tables map layer and trigger types to text and back. Paired To* and ToElementValue
 * methods read and write colors, pattern stops, custom patterns and end conditions. The readers
 * nest: ToPresetPattern and ToCustomPattern pass each stop element to ToPatternStop, which passes
 * the stop's color element to ToRgbItem. The writers return new elements that the caller attaches
 * to its own tree.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Common;
using System.Globalization;

namespace Ixtelin.ChromaCoreManager.Common
{
	public static class RzConverter
	{
		/// <summary>
		/// Layer type names written by ToString(RzLayerTypes) and read back by ToLayerType. Reading
		/// compares without case, so "ripple" also maps to Ripple.
		/// </summary>
		public static readonly string RIPPLE      = "RIPPLE";
		public static readonly string WAVE        = "WAVE";
		public static readonly string BREATHING   = "BREATHING";
		public static readonly string FIRE        = "FIRE";
		public static readonly string STATIC      = "STATIC";
		public static readonly string REACTIVE    = "REACTIVE";
		public static readonly string SPECTRUM    = "SPECTRUM";
        public static readonly string STARLIGHT = "STARLIGHT";

		/*************************************************************************************
		* A few object wrappers for strings and such to keep from crashing with exceptions.
		*************************************************************************************/
		public static int SafeStringToInt(string str, int defaultvalue)
		{
			int ret = defaultvalue;
			if (!string.IsNullOrEmpty(str))
			{
				// Only a lowercase "0x" prefix selects hex, and every "0x" in the string is
				// removed before parsing. For example "0x1F" gives 31, while "0X1F" goes to the
				// decimal branch, fails and returns the default.
				if (str.StartsWith("0x")) //hex
				{
					if (Int32.TryParse(str.Replace("0x", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ret))
					{
						return ret;
					}
				}
				else
				{
					// Decimal text is parsed with the current culture's default integer rules.
					if (Int32.TryParse(str, out ret))
					{
						return ret;
					}
				}
			}
			// A failed TryParse has already overwritten ret with 0, so the default is returned
			// explicitly rather than ret.
			return defaultvalue;
		}

        public static double SafeStringToDouble(string str, double defaultvalue)
        {
            double ret = defaultvalue;
            // A fixed en-US culture makes "1.5" parse the same on every machine. NumberStyles.Any
            // also accepts thousands separators and exponents. Null or unparsable text falls back
            // to defaultvalue.
            if (!Double.TryParse(str, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out ret)) ret = defaultvalue;
            return ret;
        }

        public static byte SafeStringToByte(string str, byte defaultvalue)
        {
            if (str == null) return defaultvalue;
            byte ret = defaultvalue;
            // The result of TryParse is ignored, so ret ends as the parsed byte or 0 when parsing
            // fails. For example "300" gives 0 whatever defaultvalue is.
            byte.TryParse(str, out ret);
            return ret;
        }

		public static int SafeXmlToInt(XAttribute attrib, int defaultvalue)
		{
            if (attrib == null) return defaultvalue;
			return SafeStringToInt(attrib.Value, defaultvalue);
		}


		/*************************************************************************************
		* Conversion from xml string values to assigned types
		*************************************************************************************/
		public static bool ToBool(string value)
		{
			// Null, empty, or a trimmed "0" or "false" in any case reads as false. Any other text,
			// such as "no", reads as true.
			if (string.IsNullOrEmpty(value)) return false;

			if (string.Compare(value.Trim(), "0", true) == 0) return false;
			if (string.Compare(value.Trim(), "false", true) == 0) return false;
			return true;
		}

		public static string ToString(bool value)
		{
			// Writes "1" or "0", which ToBool reads back to the same value.
			return (value) ? "1" : "0";
		}

		public static string ToString(RzLayerTypes layertype)
		{
			switch (layertype)
			{
                case RzLayerTypes.Breathing: return BREATHING;
			    case RzLayerTypes.Fire: return FIRE;
                case RzLayerTypes.Reactive: return REACTIVE;
                case RzLayerTypes.Ripple: return RIPPLE;
                case RzLayerTypes.SpectrumCycling: return SPECTRUM;
                case RzLayerTypes.Static: return STATIC;
                case RzLayerTypes.Wave: return WAVE;
                case RzLayerTypes.Starlight: return STARLIGHT;
			   // None and any value not listed produce an empty string, which ToLayerType maps
			   // back to None.
			   default: return "";
			}
		}

        public static RzLayerTypes ToLayerType(string str)
		{
			if (string.Compare(str, RIPPLE, true) == 0) return RzLayerTypes.Ripple;
			if (string.Compare(str, WAVE, true) == 0) return RzLayerTypes.Wave;
			if (string.Compare(str, BREATHING, true) == 0) return RzLayerTypes.Breathing;
			if (string.Compare(str, SPECTRUM, true) == 0) return RzLayerTypes.SpectrumCycling;
			if (string.Compare(str, STATIC, true) == 0) return RzLayerTypes.Static;
			if (string.Compare(str, REACTIVE, true) == 0) return RzLayerTypes.Reactive;
            if (string.Compare(str, STARLIGHT, true) == 0) return RzLayerTypes.Starlight;
            if (string.Compare(str, FIRE, true) == 0) return RzLayerTypes.Fire;
			// Null or unmatched text gives None.
			return RzLayerTypes.None;
		}

		public static RzTriggerTypes ToTriggerTypes(string value)
		{
			if (string.Compare(value, XMLDefines.XMLV_KEYPRESS, true) == 0)	return RzTriggerTypes.Keypress;
			if (string.Compare(value, XMLDefines.XMLV_AUTO, true) == 0) return RzTriggerTypes.Auto;
			return RzTriggerTypes.None;
		}

        public static RzRgbItem ToRgbItem(XElement element)
        {
            // A missing element yields green (0, 255, 0). When the element exists, each channel
            // starts from 0, and a missing child becomes 0 because casting a null XElement to
            // string gives null.
            RzRgbItem item = new RzRgbItem(0, 255, 0, false);
            if (element != null)
            {
                item.R = RzConverter.SafeStringToByte((string)element.Element(XMLDefines.XMLE_RED), 0);
                item.G = RzConverter.SafeStringToByte((string)element.Element(XMLDefines.XMLE_GREEN), 0);
                item.B = RzConverter.SafeStringToByte((string)element.Element(XMLDefines.XMLE_BLUE), 0);
            }
            return item;
        }

        public static RzNullableBool ToColorRandom(XElement element)
        {
            // The value stays marked as unset unless the random attribute is present. The element
            // itself must not be null.
            RzNullableBool value = new RzNullableBool(false);
            value.IsNullPropertyValue = true;
            XAttribute attrib = element.Attribute(XMLDefines.XMLA_RANDOM);
            if (attrib != null)
            {
                value.IsNullPropertyValue = false;
                value.Value = RzConverter.ToBool(attrib.Value);
            }

            return value;
        }

        public static RzPatternStop ToPatternStop(XElement element)
        {
            if (element != null)
            {
                RzPatternStop stop = new RzPatternStop();
                XAttribute attrib = element.Attribute(XMLDefines.XMLA_MARKER);
                if (attrib != null)
                {
                    if (!string.IsNullOrEmpty(attrib.Value))
                    {
                        // The marker is stored as an integer percentage, so "50" becomes a stop at
                        // 0.5.
                        stop.Stop = RzConverter.SafeStringToInt(attrib.Value, -1) / 100.0;
                        stop.Color = RzConverter.ToRgbItem(element.Element(XMLDefines.XMLE_COLOR));
                        if (stop.Stop > -1) return stop;
                    }
                }
            }

            // Reached for a null element or a missing or empty marker, and for any stop not
            // greater than -1.
            return null;
        }

        public static RzPresetPattern ToPresetPattern(XElement element)
        {
            if (element != null)
            {
                RzPresetPattern pattern = new RzPresetPattern();
                XAttribute attrib = element.Attribute(XMLDefines.XMLA_ID);
                if (attrib != null)
                {
                    // A preset needs a non-empty id, otherwise the result is null. Stop elements
                    // are gathered at any depth, and stops that ToPatternStop rejects are skipped.
                    if (!string.IsNullOrEmpty(attrib.Value))
                    {
                        pattern.Id = attrib.Value;
                        foreach (XElement item in element.Descendants(XMLDefines.XMLE_STOP))
                        {
                            RzPatternStop stop = RzConverter.ToPatternStop(item);
                            if (stop != null) pattern.Pattern.Stops.Add(stop);
                        }
                        return pattern;
                    }
                }
            }

            return null;
        }

        public static RzPatternItem ToCustomPattern(XElement element)
        {
            if (element != null)
            {
                // Unlike a preset, a custom pattern needs no id. An element with no valid stops
                // yields an empty pattern rather than null.
                RzPatternItem pattern = new RzPatternItem();
                foreach (XElement item in element.Descendants(XMLDefines.XMLE_STOP))
                {
                    RzPatternStop stop = RzConverter.ToPatternStop(item);
                    if (stop != null) pattern.Stops.Add(stop);
                }
                return pattern;
            }

            return null;
        }

		public static EndProperty ToEndProperty(XElement element)
		{
			// A null element or unrecognized text leaves the type NONE with value 0.
			EndProperty result = new EndProperty(RzEndTypes.NONE, 0);
			if (element != null)
			{
				// ShallowValue reads only the element's own text. Element.Value would append the
				// nested repeats number, and "endafter" would then never match.
				string stringtrim = element.ShallowValue().Trim();
				
                // These comparisons are case-sensitive, unlike the trigger parsing.
                if(string.Compare(stringtrim, XMLDefines.XMLV_ENDAFTER) == 0)
                {
                    {
                        result.EndType = RzEndTypes.END_AFTER;
                        // END_AFTER requires a repeats child; unparsable repeat text becomes 1.
                        result.DoubleValue = RzConverter.SafeStringToDouble(element.Element(XMLDefines.XMLE_REPEATS).Value, 1);
                        return result;
                    }
                }
                if(string.Compare(stringtrim, XMLDefines.XMLV_NEVER) == 0)
                {
                    result.EndType = RzEndTypes.NEVER;
                    return result;
                }
                if(string.Compare(stringtrim, XMLDefines.XMLV_KEYPRESS) == 0)
                {
                    result.EndType = RzEndTypes.KEYPRESS;
                    return result;
                }
			}
			return result;
		}

        public static string ToString(RzTriggerTypes value)
        {
            switch (value)
            {
                // The reverse of ToTriggerTypes; None writes an empty string.
                case RzTriggerTypes.Auto: return XMLDefines.XMLV_AUTO;
                case RzTriggerTypes.Keypress: return XMLDefines.XMLV_KEYPRESS;
                default: return "";
            }
        }
        
		public static string ToString(RzNullableBool value)
        {
            // A value marked as unset writes an empty string instead of "1" or "0".
            if (!value.IsNullPropertyValue)
            {
                return value.Value ? "1" : "0";
            }

            return "";
        }

		public static XElement ToElementValue(EndProperty value)
		{
			// NONE leaves the end element empty.
			XElement xe = new XElement(XMLDefines.XMLE_END);
            switch (value.EndType)
            {
                case RzEndTypes.END_AFTER:
                    {
                        XElement xrepeats = new XElement(XMLDefines.XMLE_REPEATS, value.DoubleValue.ToString());
                        // Setting Value replaces all child nodes, so the text must be set before
                        // the repeats child is added. This produces the mixed content that
                        // ToEndProperty reads with ShallowValue.
                        xe.Value = XMLDefines.XMLV_ENDAFTER;
                        xe.Add(xrepeats);
                        break;
                    }
                
                case RzEndTypes.KEYPRESS: xe.Value = XMLDefines.XMLV_KEYPRESS; break;
                case RzEndTypes.NEVER: xe.Value = XMLDefines.XMLV_NEVER; break;

            }
			return xe;
		}

        public static XElement ToElementValue(RzRgbItem value, bool israndom)
        {
            XElement xe = new XElement(XMLDefines.XMLE_COLOR);
            
            // The random flag is always written, as "1" or "0".
            XAttribute xattrib = new XAttribute(XMLDefines.XMLA_RANDOM, RzConverter.ToString(israndom));
            xe.Add(xattrib);
            
            XElement xsubitem = new XElement(XMLDefines.XMLE_RED, value.R.ToString());
            xe.Add(xsubitem);
            xsubitem = new XElement(XMLDefines.XMLE_GREEN, value.G.ToString());
            xe.Add(xsubitem);
            xsubitem = new XElement(XMLDefines.XMLE_BLUE, value.B.ToString());
            xe.Add(xsubitem);
            
            return xe;
        }

        public static XElement ToElementValue(RzRgbItem value, bool israndom, string id)
        {
            XElement xe = RzConverter.ToElementValue(value, israndom);
            // The id lets readers tell several color elements apart, as the fire effect does with
            // "1" and "2".
            XAttribute xattrib = new XAttribute(XMLDefines.XMLA_ID, id);
            xe.Add(xattrib);
            return xe;
        }

        public static XElement ToElementValue(RzPatternItem value)
        {
            XElement xcustompattern = new XElement(XMLDefines.XMLE_PATTERN);
            // The pattern's own text is the custom marker that IsPatternCustom checks.
            xcustompattern.Add(XMLDefines.XMLV_CUSTOM);
            XElement xstops = new XElement(XMLDefines.XMLE_STOPS);
            foreach (RzPatternStop stop in value.Stops)
            { 
                XElement xstop = new XElement(XMLDefines.XMLE_STOP);
                // Converts the fraction back to an integer percentage, the inverse of
                // ToPatternStop. For example 0.5 is written as 50. Each stop's Color must be
                // non-null here.
                XAttribute xattrib = new XAttribute(XMLDefines.XMLA_MARKER, Convert.ToInt32(stop.Stop * 100));
                xstop.Add(xattrib);
                XElement xsubitem = new XElement(XMLDefines.XMLE_COLOR);
                XElement xsubsubitem = new XElement(XMLDefines.XMLE_RED, stop.Color.R.ToString());
                xsubitem.Add(xsubsubitem);
                xsubsubitem = new XElement(XMLDefines.XMLE_GREEN, stop.Color.G.ToString());
                xsubitem.Add(xsubsubitem);
                xsubsubitem = new XElement(XMLDefines.XMLE_BLUE, stop.Color.B.ToString());
                xsubitem.Add(xsubsubitem);
                xstop.Add(xsubitem);
                xstops.Add(xstop);
            }
            xcustompattern.Add(xstops);
            return xcustompattern;
        }

        public static bool IsPatternCustom(string patternid)
        {
            // Case-sensitive; a null id gives false.
            return string.Compare(patternid, XMLDefines.XMLV_CUSTOM) == 0;
        }

	}
}
