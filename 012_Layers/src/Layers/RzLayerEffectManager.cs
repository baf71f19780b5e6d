/*
 * Keeps the list of RGB lighting layers for one keyboard in step with a staging folder that holds
 * one tier-list XML file giving layer order by Uuid, plus one XML file per layer named after its
 * Uuid. Initialize reads the folder and orders the layers by the tier list. Callers then add,
 * remove or reorder layers through Items and the Add and Remove methods. SaveLayerProfile writes
 * changed layers, deletes files of dropped layers and rewrites the tier list only when its order
 * changed. ExportLayers and ImportLayerFiles move layers in and out as flat zip packages through
 * temp folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.IO;

using Ionic.Zip;

using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Parser;
using Ixtelin.DataTracking.Logs;


namespace Ixtelin.ChromaCoreManager.Layers
{
  public class RzLayerEffectManager
  {
    /// <summary>
    /// Set only by Initialize, and true once a tier-list file was found in staging.
    /// </summary>
    bool                    _IsInitializedProperly          = false;
    string                  _StagingFolder                  = "";
    string                  _LayerProfileFilePath           = "";
    /// <summary>
    /// Equals the staging folder; every new, template or imported layer gets its file path built
    /// from this folder and its Uuid.
    /// </summary>
    string                  _LayerFilesFolderPath           = "";
    /// <summary>
    /// Holds the tier list as one TierInfoItem per layer, with an index and the layer Uuid;
    /// SaveLayerProfile rebuilds it from the order of the list it is given.
    /// </summary>
    RzLayerProfile          _LayerProfile                   = new RzLayerProfile();
    /// <summary>
    /// The live layer list handed out by Items; callers and ImportLayerFiles change it directly.
    /// </summary>
    List<RzLayerFile>       _LayerFiles                     = new List<RzLayerFile>();
    List<Type>              _SupportedLayerTypes            = new List<Type>();
    /// <summary>
    /// Passed to RzImportLayerValidation on each import; set by Initialize.
    /// </summary>
    List<string>            _ImportDeviceList               = new List<string>();

    RzKeyboardInfo _kbinfo;

    /// <summary>
    /// Cap on the number of layers. Initialize, SaveLayerProfile and ImportLayerFiles stop at it,
    /// AddTemplateLayer and AddNewLayer(RzLayerTypes) do not check it, and AddNewLayer(RzLayerFile)
    /// only logs a warning.
    /// </summary>
    public static int MAXLAYERCOUNT = 200;


    public RzLayerEffectManager()
    {
      IsCustomStaticFound = false;
    }

    bool _IsDirty;
    public bool IsDirty
    {
      get { return _IsDirty; }
      // Raises OnDirtyFlagChanged only when the value actually changes, so setting the same value
      // twice fires nothing.
      set
      {
        if (_IsDirty != value)
        {
          _IsDirty = value;

          if (OnDirtyFlagChanged != null)
          {
            OnDirtyFlagChanged(this, new EventArgs());
          }
        }
      }
    }


    public event EventHandler OnDirtyFlagChanged;



    /// <summary>
    /// Set by Initialize when a loaded static layer uses the custom template key; the constructor
    /// starts it at false and nothing here resets it.
    /// </summary>
    public bool IsCustomStaticFound { get; set; }


    public bool IsMaxLayerCountReached
    {
      get { return _LayerFiles.Count >= MAXLAYERCOUNT; }
    }



    /// <summary>
    /// Loads every top-level XML file in staging through LoadStagingFile, which sorts the files
    /// into the tier-list profile and a pool of layer files. Layers are then added to _LayerFiles
    /// in tier-list order, matched by Uuid; pool files named by no tier item are left out.
    /// _LayerFiles is not cleared first, so a second call appends. Returns false when no tier-list
    /// file was found, and then no layer is added.
    /// </summary>
    public bool Initialize(RzKeyboardInfo kbInfo, List<string> ImportDeviceList)
    {
      _IsInitializedProperly = false;

      _kbinfo = kbInfo;
      _ImportDeviceList = ImportDeviceList;

      _StagingFolder = PathDefines.GetStagingFolder();
      _LayerFilesFolderPath = _StagingFolder;


      // A folder that cannot be listed is only logged; fileentries stays null and the method goes
      // on with no layers.
      string[] fileentries = null;
      try
      {
        fileentries = Directory.GetFiles(_StagingFolder, "*.xml", SearchOption.TopDirectoryOnly);
      }
      catch (Exception e)
      {
        ZallaRio.WriteLine("ERROR: Could not acquire file list from staging: " + _StagingFolder + " : " + e.Message);
      }



      List<RzLayerFile> foundlayerfiles = new List<RzLayerFile>();
      if (fileentries != null && fileentries.Count() > 0)
      {
        foreach (string filepath in fileentries)
        {
          LoadStagingFile(filepath, foundlayerfiles);
        }
      }


      // Success depends only on whether some staging file had a tiers root; layer files that fail
      // to load do not make it fail.
      _IsInitializedProperly = !string.IsNullOrEmpty(_LayerProfileFilePath);
      if (!_IsInitializedProperly)
      {
        ZallaRio.WriteLine("ERROR: No tier-list file found.");
      }
      else
      {
        foreach (TierInfoItem tierItem in _LayerProfile.Items)
        {
          int findex = -1;

          // The comparison is case-sensitive, and layer Uuids come from file names in upper case,
          // so a tier Uuid in lower case finds no file.
          for (int i = 0; i < foundlayerfiles.Count; i++)
          {
            if (string.Compare(tierItem.Uuid, foundlayerfiles[i].Uuid) == 0)
            {
              findex = i;
              break;
            }
          }


          if (findex != -1)
          {
            // Checked before adding, so at most MAXLAYERCOUNT layers load; the break also skips
            // the custom-static check for the remaining tiers.
            if (_LayerFiles.Count >= MAXLAYERCOUNT)
            {
              ZallaRio.WriteLine("WARNING: Max layer count reached. Ignoring further processing.");
              break;
            }

            _LayerFiles.Add(foundlayerfiles[findex]);
            if (!IsCustomStaticFound && foundlayerfiles[findex].LayerType == RzLayerTypes.Static)
            {
              RzLayerFileStatic staticFile = (RzLayerFileStatic) foundlayerfiles[findex];
              if (string.Compare(staticFile.TemplateKey, XMLDefines.XMLV_CUSTOM) == 0)
              {
                IsCustomStaticFound = true;
              }
            }
            // Removing the match means a Uuid listed twice in the tier list loads its layer only
            // once, because the second lookup finds nothing.
            foundlayerfiles.RemoveAt(findex);
          }
        }
      }

      ZallaRio.WriteLine("Total layers loaded: " + _LayerFiles.Count);


      return _IsInitializedProperly;
    }


    /// <summary>
    /// Routes each file by its root element. A tiers root makes the file the profile; if several
    /// files have one, the last read wins, since each overwrites _LayerProfileFilePath and reloads.
    /// An RGB layer root with a known effect attribute becomes a layer in foundlayerfiles, and
    /// anything else is skipped. Load errors are logged and swallowed so one bad file does not stop
    /// the scan.
    /// </summary>
    private void LoadStagingFile(string filepath, List<RzLayerFile> foundlayerfiles)
    {
      try
      {
        XDocument xDocLayerFile = XDocument.Load(filepath);
        if (xDocLayerFile != null)
        {
          XElement xeTiers = xDocLayerFile.Element(XMLDefines.XMLE_TIERS);
          if (xeTiers != null)
          {
            _LayerProfileFilePath = filepath;
            _LayerProfile.Load(_LayerProfileFilePath);
          }
          else
          {
            ZallaRio.WriteLine("Loading staging file: " + filepath);

            XElement xeLayer = xDocLayerFile.Element(XMLDefines.XMLE_RGBLAYER);
            if (xeLayer != null)
            {
              XAttribute xaEffect = xeLayer.Attribute(XMLDefines.XMLA_EFFECT);
              if (xaEffect != null)
              {
                RzLayerFile layer = GenerateNewLayer(RzConverter.ToLayerType(xaEffect.Value));
                if (layer != null)
                {
                  layer.Load(xDocLayerFile);
                  layer.FilePath = filepath;
                  // The Uuid comes from the file name in upper case, not from the file content:
                  // a1b2.xml gives A1B2. Initialize matches tiers against this value.
                  layer.Uuid = Path.GetFileNameWithoutExtension(filepath).ToUpper();
                  foundlayerfiles.Add(layer);
                }
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        ZallaRio.WriteLine("ERROR: Could not load staging file: " + filepath + " : " + e.Message);
      }
    }


    /// <summary>
    /// Fills _SupportedLayerTypes with every type in the assembly of RzLayerFile that derives from
    /// it.
    /// </summary>
    private void DetectSupportedLayerTypes()
    {
      // Use reflection to determine what sub-classes support RzLayerFile.
      Type baseType = typeof(RzLayerFile);
      System.Reflection.Assembly assembly = baseType.Assembly;

      _SupportedLayerTypes = assembly.GetTypes()
      .Where(t => t.IsSubclassOf(baseType))
      .ToList();
    }


    /// <summary>
    /// Returns a fresh layer object for the given effect type, or null for any type without a case
    /// here; every caller in this class checks for null before using it.
    /// </summary>
    public RzLayerFile GenerateNewLayer(RzLayerTypes layertype)
    {
      RzLayerFile layer = null;

      switch (layertype)
      {
        case RzLayerTypes.Breathing:
          layer = new RzLayerFileBreathing();
          break;

        case RzLayerTypes.Reactive:
          layer = new RzLayerFileReactive();
          break;

        case RzLayerTypes.Ripple:
          layer = new RzLayerFileRipple();
          break;

        case RzLayerTypes.SpectrumCycling:
          layer = new RzLayerFileSpectrum();
          break;

        case RzLayerTypes.Static:
          layer = new RzLayerFileStatic();
          break;

        case RzLayerTypes.Wave:
          layer = new RzLayerFileWave();
          break;

		case RzLayerTypes.Starlight:
		  layer = new RzLayerFileStarlight();
		  break;

		case RzLayerTypes.Fire:
		  layer = new RzLayerFileFire();
		  break;

      }

      return layer;
    }


    /// <summary>
    /// Keeps the template's own Uuid and only points its file path into staging; neither the limit
    /// nor the dirty flags are touched.
    /// </summary>
    public void AddTemplateLayer(RzLayerFile layerFile)
    {
      layerFile.FilePath = Path.ChangeExtension(Path.Combine(_LayerFilesFolderPath, layerFile.Uuid), ".xml");
      _LayerFiles.Add(layerFile);
    }


    /// <summary>
    /// Creates an enabled layer with a new upper-case GUID as Uuid and a staging path of Uuid plus
    /// .xml; nothing is written to disk until SaveLayerProfile. Returns null and adds nothing when
    /// GenerateNewLayer has no case for the type.
    /// </summary>
    public RzLayerFile AddNewLayer(RzLayerTypes layertype)
    {
      RzLayerFile newiLayer = GenerateNewLayer(layertype);
      if (newiLayer != null)
      {
        newiLayer.Uuid = Guid.NewGuid().ToString().ToUpper();
        newiLayer.FilePath = Path.ChangeExtension(Path.Combine(_LayerFilesFolderPath, newiLayer.Uuid), ".xml");
        newiLayer.IsEnabled = true;
        _LayerFiles.Add(newiLayer);
      }

      return newiLayer;
    }


    /// <summary>
    /// Gives the supplied layer a new Uuid and staging path, enables it and appends it. At or above
    /// MAXLAYERCOUNT it logs a warning and still adds. Both dirty flags are copied from the layer,
    /// so adding a clean layer sets them to false.
    /// </summary>
    public RzLayerFile AddNewLayer(RzLayerFile layer)
    {
      if (layer != null)
      {
        if (_LayerFiles.Count >= MAXLAYERCOUNT)
        {
          ZallaRio.WriteLine("WARNING: Max layer count reached. Ignoring further processing.");
        }

        layer.Uuid = Guid.NewGuid().ToString().ToUpper();
        layer.FilePath = Path.ChangeExtension(Path.Combine(_LayerFilesFolderPath, layer.Uuid), ".xml");
        layer.IsEnabled = true;
        _LayerFiles.Add(layer);
        _LayerProfile.IsDirty = layer.IsDirty;
        IsDirty = layer.IsDirty;
      }

      return layer;
    }


    /// <summary>
    /// Only drops the layer from the list. Its file stays on disk until SaveLayerProfile finds its
    /// Uuid in the tier list but not in the given list, and deletes it.
    /// </summary>
    public void RemoveLayer(RzLayerFile layer)
    {
      if (layer != null)
      {
        _LayerFiles.Remove(layer);
        _LayerProfile.IsDirty = true;
        IsDirty = true;
      }
    }


    /// <summary>
    /// Returns the live list, not a copy; changes made by callers go straight into the manager's
    /// state.
    /// </summary>
    public List<RzLayerFile> Items
    {
      get { return _LayerFiles; }
    }


    /// <summary>
    /// Rebuilds the tier list with indexes counting up from 0 in list order.
    /// </summary>
    private void OrganizeLayers(List<RzLayerFile> layerfiles)
    {
      if (layerfiles == null && layerfiles.Count == 0)
      {
        return;
      }

      _LayerProfile.Items.Clear();
      for (int i = 0; i < layerfiles.Count; i++)
      {
        TierInfoItem item = new TierInfoItem(i, layerfiles[i].Uuid);
        _LayerProfile.Items.Add(item);
      }
    }


    /// <summary>
    /// Makes the given list the new tier order. It deletes files of tier items whose Uuid is not in
    /// the list, rebuilds the tier items, saves each dirty layer, sorts the tiers, and writes the
    /// tier-list file only when something changed. A null or empty list returns at once, so
    /// removing every layer leaves the old files and tier list in place. IsDirty is cleared at the
    /// end even if a layer failed to save.
    /// </summary>
    public void SaveLayerProfile(List<RzLayerFile> layerfiles)
    {
      if (layerfiles == null || layerfiles.Count == 0)
      {
        return;
      }

      List<RzLayerFile> checkLayers = layerfiles.ToList(); // Make a copy of the list so we don't affect the original list.


      // Check existing XML tiers 
      foreach (TierInfoItem tierItem in _LayerProfile.Items)
      {
        int foundFileIndex = -1;
        for (int i = 0; i < checkLayers.Count; i++)
        {
          if (string.Compare(tierItem.Uuid, checkLayers[i].Uuid) == 0)
          {
            foundFileIndex = i;
            break;
          }
        }

        if (foundFileIndex != -1)
        {
          // Remove item from list so that we can figure out what items we removed later.
          checkLayers.RemoveAt(foundFileIndex);
        }
        else
        {
          // Clean obsolete files.
          try
          {
            _LayerProfile.IsDirty = true;
            // The path is built from the tier Uuid, not from a layer's FilePath, which matches
            // because every path set in this class is the layer folder plus Uuid.xml.
            string filepath = Path.Combine(_LayerFilesFolderPath, tierItem.Uuid) + ".xml";
            if (File.Exists(filepath))
            {
              ZallaRio.WriteLine("Deleting abandoned layer: " + filepath);
              File.Delete(filepath);
            }
          }
          catch (Exception e)
          {
            ZallaRio.WriteLine("ERROR: Deleting abandoned layer: " + e.Message);
          }
        }
      }

      // Before we reset the the tier info to layerfile list order, we need to cache this before in case we are doing a save-as
      List<TierInfoItem> prevTierProfileItems = null;
      if (!_LayerProfile.IsDirty)
      {
        // Keep track if there is any actual change so we don't unnecessarily save the tier-list file.
        prevTierProfileItems = _LayerProfile.Items.ToList();
      }

      // prevTierProfileItems stays null when the profile is already dirty; it is read below only
      // under the same not-dirty condition.
      _LayerProfile.Items.Clear();

      if (layerfiles.Count > MAXLAYERCOUNT)
      {
        ZallaRio.WriteLine("WARNING: Layer files in data exceeds limit. Ignoring files beyond: " + MAXLAYERCOUNT);
      }

      for (int i = 0; i < layerfiles.Count && i < MAXLAYERCOUNT; i++)
      {
        // Tier indexes count down: with 3 layers, list positions 0, 1 and 2 get indexes 2, 1 and
        // 0. Past the cap the indexes still use the full count, so 250 layers give 249 down to 50.
        TierInfoItem item = new TierInfoItem(layerfiles.Count - (i + 1), layerfiles[i].Uuid);
        _LayerProfile.Items.Add(item);

        // Save file.
        try
        {
          if (layerfiles[i].IsDirty)
          {
            ZallaRio.WriteLine("Saving layer file: " + layerfiles[i].FilePath);
            layerfiles[i].Save();
            // Cleared only after Save returns, so a save that throws leaves the layer dirty and
            // the next save tries it again.
            layerfiles[i].IsDirty = false;
          }
          else
          {
            ZallaRio.WriteLine("Skipping save for unmodified layer: " + layerfiles[i].FilePath);
          }
        }
        catch (Exception e)
        {
          ZallaRio.WriteLine("ERROR: Saving layer file: " + e.Message);
        }

      }

      // The check below compares the sorted items with the cached ones position by position, by
      // Uuid.
      _LayerProfile.SortTiers();

      // Only a change in count, or in the Uuid at any position, marks the profile dirty; the same
      // layers in the same order skip the file write.
      if (!_LayerProfile.IsDirty)
      {
        // Check if there is any change in tier order.
        if (prevTierProfileItems.Count == _LayerProfile.Items.Count)
        {
          for (int i = 0; i < prevTierProfileItems.Count; i++)
          {
            if (string.Compare(prevTierProfileItems[i].Uuid, _LayerProfile.Items[i].Uuid) != 0)
            {
              _LayerProfile.IsDirty = true;
              break;
            }
          }
        }
        else
        {
          _LayerProfile.IsDirty = true;
        }
      }

      if (_LayerProfile.IsDirty)
      {
        ZallaRio.WriteLine("Saving layer profile: " + _LayerProfileFilePath);
        // Writes the keyboard PID and device type with the profile; _kbinfo is set by Initialize,
        // so Initialize must have run first.
        _LayerProfile.Save(_LayerProfileFilePath, _kbinfo.PID, _kbinfo.DeviceType);
        _LayerProfile.IsDirty = false;
      }
      else
      {
        ZallaRio.WriteLine("No modification in tier-list info. File will not be saved.");
      }

      IsDirty = false;
    }



    /// <summary>
    /// Deletes every file under the folder, subfolders included, but leaves the folders themselves.
    /// A missing folder does nothing, and a file that cannot be deleted throws to the caller.
    /// </summary>
    private static void DeleteAllFiles(string tempfolder)
    {
      if (Directory.Exists(tempfolder))
      {
        ZallaRio.WriteLine("Clearing folder: " + tempfolder);

        // Delete all files
        string[] files = Directory.GetFiles(tempfolder, "*.*", SearchOption.AllDirectories);
        foreach (string file in files)
        {
          File.Delete(file);
        }
      }
    }


    /// <summary>
    /// Builds a zip package of layers plus the tier-list file. The profile and dirty layers are
    /// saved first so the tier file matches the given list. Each chosen layer is then written by
    /// SaveAs into an emptied temp folder. With isvisibleonly true only enabled layers are written,
    /// though the tier file still lists every layer. An existing target file is replaced.
    /// </summary>
    public void ExportLayers(string targetfilepath, List<RzLayerFile> layerfiles, bool isvisibleonly)
    {
      if (string.IsNullOrEmpty(targetfilepath) || layerfiles == null || layerfiles.Count == 0)
      {
        return;
      }

      ZallaRio.WriteLine("Exporting to: " + targetfilepath);

      string tempFolder = PathDefines.GetTempExportFolder();
      if (Directory.Exists(tempFolder))
      {
        DeleteAllFiles(tempFolder);
      }
      else
      {
        Directory.CreateDirectory(tempFolder);
      }

      ZallaRio.WriteLine("Setting temporary export folder: " + tempFolder);




      bool isvalid = false;
      List<string> exportFileList = new List<string>();




      // SaveLayerProfile always ends with IsDirty false. Restoring the old value keeps an export
      // from hiding unsaved state, and when the value was true the flag event fires twice.
      bool isOrigDirty = IsDirty;
      SaveLayerProfile(layerfiles);
      IsDirty = isOrigDirty;




      // Copy and export all layer files to temp folder.
      // This is because the foldering for layers need be flat when we package this into a zip archive.
      foreach (RzLayerFile file in layerfiles)
      {
        isvalid = isvisibleonly == false || isvisibleonly == true && file.IsEnabled == true;
        if (isvalid)
        {
          string exportFilePath = Path.ChangeExtension(
                                        Path.Combine(tempFolder, file.Uuid),
                                        ".xml");

          try
          {
            file.SaveAs(exportFilePath);
            exportFileList.Add(exportFilePath);
          }
          catch (Exception e)
          {
            ZallaRio.WriteLine("ERROR: Exporting file: " + exportFilePath + " : " + e.Message);
          }
        }
      }

      ZallaRio.WriteLine("Total exported temp layers: " + exportFileList.Count);
      // The tier file is archived from its staging path, which is empty when Initialize found
      // none.
      exportFileList.Add(_LayerProfileFilePath); // Add the tier-profile list for export as well.


      // Create the zip file
      try
      {
        if (File.Exists(targetfilepath))
        {
          File.Delete(targetfilepath);
        }

        if (exportFileList.Count() == 0)
        {
          return;
        }

        using (ZipFile zip = new ZipFile())
        {
          int totalfiles = 0;
          foreach (string exportFilePath in exportFileList)
          {
            // An empty directory name inside the archive puts each file at the archive root.
            zip.AddFile(exportFilePath, "");
            totalfiles++;
          }
          zip.Save(targetfilepath);
          ZallaRio.WriteLine("Total archived layers: " + totalfiles);
        }
      }
      catch (Exception e)
      {
        ZallaRio.WriteLine("ERROR: Failed to create archive file: " + e.Message);
      }


      // Clear Temp Folder.
      DeleteAllFiles(tempFolder);
      ZallaRio.WriteLine("Export folder cleaned.");
    }

    /// <summary>
    /// Unpacks a package into a cleared temp folder and validates the extracted files for this
    /// keyboard. Each RGB layer file becomes a new layer with a fresh Uuid, a staging path and
    /// IsDirty true, so the next SaveLayerProfile writes it. Returns an empty list when extraction
    /// fails, and null when validation rejects the package, in which case the temp folder is left
    /// uncleared. A tier-list file has no RGB layer root, so it is logged and skipped.
    /// </summary>
    public List<RzLayerFile> ImportLayerFiles(string packagepath)
    {
      List<RzLayerFile> newlayerfiles = new List<RzLayerFile>();


      string tempFolder = PathDefines.GetTempImportFolder();


      List<string> packagefiles = new List<string>();

      // Clear the temp folder if it exists.
      DeleteAllFiles(tempFolder);


      try
      {
        using (ZipFile zip = new ZipFile(packagepath))
        {
          if (zip.EntryFileNames.Count() > 0)
          {
            zip.FlattenFoldersOnExtract = true; // Flatter all files to here, we don't need any directories within this archive.
            zip.ExtractAll(tempFolder, ExtractExistingFileAction.OverwriteSilently);

            // Prepare list of file paths.
            foreach (string name in zip.EntryFileNames)
            {
              // Paths come from entry names with folders stripped, matching the flattened
              // extraction; two entries with the same file name in different folders map to one
              // path.
              packagefiles.Add(Path.Combine(tempFolder, Path.GetFileName(name)));
            }

          }
        }
      }
      catch (Exception e)
      {
        ZallaRio.WriteLine("ERROR: Failed to extract from package: " + packagepath + " : " + e.Message);
        return newlayerfiles;
      }



      RzImportLayerValidation importValidation = new RzImportLayerValidation(_kbinfo.PID, _kbinfo.DeviceType)
      {
        LayerFileList = packagefiles,
        ImportDeviceList = this._ImportDeviceList,
      };


      if(! importValidation.IsValidLayer ())
      {
        return null;
      }


      ZallaRio.WriteLine("Total expected import files: " + packagefiles.Count());

      // Counts existing plus accepted layers, so the import stops once the total reaches
      // MAXLAYERCOUNT: 198 existing layers allow two more.
      int totalLayersSoFar = _LayerFiles.Count();

      foreach (string importfile in packagefiles)
      {
        if (totalLayersSoFar >= MAXLAYERCOUNT)
        {
          ZallaRio.WriteLine("WARNING: Max layer count reached. Ignoring pending import operation.");
          break;
        }

        try
        {
          if (!File.Exists(importfile))
          {
            ZallaRio.WriteLine("ERROR: File not found: " + importfile);
            continue;
          }

          ZallaRio.WriteLine("Importing layer file: " + importfile);

          XDocument xDocLayerFile;
          // DTD processing is prohibited and no resolver is set, so a file with a DTD throws and
          // is skipped through the catch, and no external resources are resolved.
          XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
          using (XmlReader reader = XmlReader.Create(importfile, readerSettings))
          {
            xDocLayerFile = XDocument.Load(reader);
          }
          XElement xeLayer = xDocLayerFile.Element(XMLDefines.XMLE_RGBLAYER);
          if (xeLayer != null)
          {
            XAttribute xaEffect = xeLayer.Attribute(XMLDefines.XMLA_EFFECT);
            if (xaEffect != null)
            {
              RzLayerFile newlayerFile = GenerateNewLayer(RzConverter.ToLayerType(xaEffect.Value));
              if (newlayerFile != null)
              {
                newlayerFile.Load(xDocLayerFile);
                newlayerFile.Uuid = Guid.NewGuid().ToString().ToUpper();
                newlayerFile.FilePath = Path.ChangeExtension(Path.Combine(_LayerFilesFolderPath, newlayerFile.Uuid), ".xml");
                newlayerFile.IsDirty = true;
                // Inserting at the front reverses package order here, and the loop below inserts
                // each layer at the front of _LayerFiles again, which restores it. Package A, B, C
                // gives newlayerfiles C, B, A and _LayerFiles A, B, C, followed by the old layers.
                // The returned list is therefore in reverse package order.
                newlayerfiles.Insert(0, newlayerFile);
                totalLayersSoFar++;
              }
            }
          }
          else
          {
            ZallaRio.WriteLine("ERROR: Could not find valid RGB Layer info");
          }
        }
        catch (Exception e)
        {
          ZallaRio.WriteLine("ERROR: Failed to import file: " + importfile + " : " + e.Message);
        }
      }


      // Clear the temp folder.
      DeleteAllFiles(tempFolder);
      ZallaRio.WriteLine("Import folder cleaned.");


      if (newlayerfiles.Count() > 0)
      {
        foreach (RzLayerFile file in newlayerfiles)
        {
          _LayerFiles.Insert(0, file);
        }

        // Only IsDirty is set; the tier list changes when SaveLayerProfile is next called.
        IsDirty = true;
      }

      return newlayerfiles;
    }
  }
}
