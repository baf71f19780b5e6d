/*
 * Builds the lighting data for the current keyboard at start-up: LED matrix names and per-layout
 * key overrides, LED templates for the product, key preset groups, the keyboard view, preset
 * patterns and the device list used when importing, and last the layer manager. Properties expose
 * the loaded maps and lists as live references, and Layers forwards to the layer manager's list.
 * Initialize must run first, and later steps read the override map and keyboard info filled by
 * earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;

using Ixtelin.DataTracking.Logs;
using Ixtelin.ChromaCoreManager.Common;
using LEDMATRIX = Ixtelin.ChromaCoreManager.Common.KeyboardDefines.LEDMATRIX;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Parser;

namespace Ixtelin.ChromaCoreManager
{
  public class RzChromaCoreManager
  {
    RzKeyboardInfo                                          _kbInfo                                 = new RzKeyboardInfo();
    Dictionary<string, RzLedTemplateInfo>                   _ledTemplateMap                         = new Dictionary<string, RzLedTemplateInfo>();
    Dictionary<string, List<KeyboardDefines.LEDMATRIX>>     _ledKeyPresetsMap                       = new Dictionary<string, List<KeyboardDefines.LEDMATRIX>>();
    Dictionary<KeyboardDefines.LEDMATRIX, string>           _ledMatrixMap                           = new Dictionary<KeyboardDefines.LEDMATRIX, string>();
    Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> _ledMatrixOverridesMap         = new Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX> ();
    RzLayerEffectManager                                    _LayerManager                           = new RzLayerEffectManager();
    List<string>                                            _ImportDeviceList                       = new List<string>();
    List<RzPresetPattern>                                   _PresetPatterns                         = new List<RzPresetPattern>();


    public RzKeyboardInfo KBInfo
    {
      get { return _kbInfo; }
    }


    public Dictionary<string, RzLedTemplateInfo> LedTemplateMap
    {
      get { return _ledTemplateMap; }
    }


    public Dictionary<string, List<KeyboardDefines.LEDMATRIX>> LedKeyPresetsMap
    {
      get { return _ledKeyPresetsMap; }
    }


    public Dictionary<KeyboardDefines.LEDMATRIX, string> LedMatrixMap
    {
      get { return _ledMatrixMap; }
    }


    public Dictionary<LEDMATRIX, LEDMATRIX> LedMatrixOverridesMap
    {
      get { return _ledMatrixOverridesMap; }
    }


    public List<RzLayerFile> Layers
    {
      get { return _LayerManager.Items; }
    }


    public RzLayerEffectManager LayerManager
    {
      get { return _LayerManager; }
    }


    public List<string> ImportDeviceList
    {
      get { return _ImportDeviceList; }
    }


    public List<RzPresetPattern> PresetPatterns
    {
      get { return _PresetPatterns; }
    }



    /// <summary>
    /// Runs the steps in order and stops at the first failure through short-circuit &amp;&amp;, so
    /// the maps of later steps stay empty.
    /// </summary>
    public bool Initialize()
    {
      bool hasPassed = true;

      hasPassed = InitializeLedMatrixMap();
      hasPassed = hasPassed && InitializeLedTemplateMap();
      hasPassed = hasPassed && InitializeLedKeyPresetsMap();
      hasPassed = hasPassed && InitializeKeyboardView();
      hasPassed = hasPassed && LoadPresetPatterns ();
      hasPassed = hasPassed && InitializeImportDeviceList();

      // Set even when an earlier step failed, and before layers load, so every layer sees the
      // overrides for this keyboard's layout.
      RzLayerFile.LedMatrixOverridesMap = _ledMatrixOverridesMap;
      hasPassed = hasPassed && _LayerManager.Initialize(KBInfo, ImportDeviceList);

      return hasPassed;
    }


    /// <summary>
    /// Reads matrix names and overrides for every layout, then keeps only the overrides for this
    /// keyboard's layout ID. A failed TryGetValue sets the out field to null, so it is replaced
    /// with an empty map and the field is never left null.
    /// </summary>
    private bool InitializeLedMatrixMap()
    {
      bool hasPassed = false;

      Dictionary<KeyboardDefines.KBLAYOUTID, Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX>> layoutMatrixOverridesMap = new Dictionary<KeyboardDefines.KBLAYOUTID, Dictionary<KeyboardDefines.LEDMATRIX, KeyboardDefines.LEDMATRIX>>();

      hasPassed = RzLedMatrixDeserializer.Read(LedMatrixMap, layoutMatrixOverridesMap);

      if (!layoutMatrixOverridesMap.TryGetValue(KBInfo.KBLayoutID, out _ledMatrixOverridesMap))
      {
        _ledMatrixOverridesMap = new Dictionary<LEDMATRIX, LEDMATRIX>();
      }
      else
      {
        ZallaRio.WriteLine("Found layout override: " + KBInfo.KBLayoutID);
      }

      return hasPassed;
    }


    private bool InitializeLedTemplateMap()
    {
      return RzLedTemplateDeserializer.GetTemplateList(LedTemplateMap, KBInfo.ProductName);
    }


    /// <summary>
    /// Rewrites each preset except ALL so keys that have a layout override point to their
    /// replacement: with override K2 to K3, preset [K1, K2] becomes [K1, K3]. The replacement is
    /// appended at the end rather than kept in place. Lists change in place through Clear and
    /// AddRange, which is allowed while enumerating the dictionary because only the list contents
    /// change.
    /// </summary>
    private bool InitializeLedKeyPresetsMap()
    {
      bool hasPassed = false;
      hasPassed = RzLedKeyPresetsDeserializer.Read(_ledKeyPresetsMap);


      // redirect key presets to key overrides
      if (_ledMatrixOverridesMap.Count > 0)
      {
        foreach (KeyValuePair<string, List<LEDMATRIX>> presetKeyListPair in _ledKeyPresetsMap)
        {
          if (presetKeyListPair.Key != "ALL")
          {
            List<LEDMATRIX> modifiedPresetKeyList = new List<LEDMATRIX>();
            bool hasModifiedList = false;

            foreach (KeyValuePair<LEDMATRIX, LEDMATRIX> kvpairKeyOverride in _ledMatrixOverridesMap)
            {
              foreach (LEDMATRIX ledPresetKey in presetKeyListPair.Value)
              {
                if (ledPresetKey.Equals (kvpairKeyOverride.Key))
                {
                  if (!hasModifiedList)
                  {
                    hasModifiedList = true;
                    // The copy is made only on the first match; with no match the list stays empty
                    // and the preset is left untouched below.
                    modifiedPresetKeyList = presetKeyListPair.Value.ToList();
                  }
                  modifiedPresetKeyList.Remove(ledPresetKey);
                  modifiedPresetKeyList.Add(kvpairKeyOverride.Value);
                }
              }
            }

            if (modifiedPresetKeyList.Count > 0)
            {
              presetKeyListPair.Value.Clear();
              presetKeyListPair.Value.AddRange(modifiedPresetKeyList);
            }
          }
        }
      }


      return hasPassed;
    }


    private bool InitializeImportDeviceList()
    {
      return RzImportDeviceListDeserializer.Read(_ImportDeviceList);
    }


    private bool InitializeKeyboardView()
    {
      bool hasPassed = true;

      // A null layout ID fails at once without loading the view.
      if (_kbInfo.KBLayoutID == KeyboardDefines.KBLAYOUTID.KB_LAYOUT_NULL)
      {
        ZallaRio.WriteLine("ERROR: Keyboard layout is NULL.");
        return false;
      }

      RzKeyboardViewDeserializer kbViewSer = new RzKeyboardViewDeserializer(_kbInfo);
      hasPassed = kbViewSer.LoadKeyboardLayout();


      return hasPassed;
    }


    #region PATTERNS

    /// <summary>
    /// Appends every pattern element anywhere in the common patterns file that converts to a
    /// non-null pattern, and errors are only logged. Returns true if the list holds at least one
    /// pattern, counting any from an earlier call, since the list is never cleared.
    /// </summary>
    public bool LoadPresetPatterns()
    {
      string filepath = Path.Combine(PathDefines.GetCommonFolder(), PathDefines.PRESETPATTERNS_FILE);

      try
      {
        ZallaRio.WriteLine("Loading patterns file: " + filepath);

        XDocument xDocPatterns = XDocument.Load(filepath);
        if (xDocPatterns != null)
        {
          foreach (XElement xe_pattern in xDocPatterns.Descendants(XMLDefines.XMLE_PATTERN))
          {
            RzPresetPattern pattern = RzConverter.ToPresetPattern(xe_pattern);
            if (pattern != null)
            {
              _PresetPatterns.Add(pattern);
            }
          }
        }
      }
      catch (Exception e)
      {
        ZallaRio.WriteLine("ERROR: Could not load patterns file : " + e.Message);
      }

      return (_PresetPatterns.Count > 0);
    }

    #endregion
  }
}
