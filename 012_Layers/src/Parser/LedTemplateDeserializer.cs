/*
 * Finds a product's LED template files and turns a chosen one into a template layer.
 * GetTemplateList only records each file's path and a per-folder type number. LoadTemplateFile
 * later parses the file named in one of those records and applies the layout's key overrides. It
 * then gives the layer a fresh identity and flags and registers it with the layer manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ixtelin.DataTracking.Logs;
using Ixtelin.ChromaCoreManager.Common;
using static Ixtelin.ChromaCoreManager.Common.KeyboardDefines;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.ChromaCoreManager.Layers.Static;
using System.Xml.Linq;

namespace Ixtelin.ChromaCoreManager.Parser
{
    /// <summary>
    /// Class responsible for loading Template Meta Data and creating Template Layers.
    /// </summary>
    public static class RzLedTemplateDeserializer
    {
        public static bool GetTemplateList(Dictionary<string, RzLedTemplateInfo> ledTemplateMap, string productName)
        {
            bool success = true;
            try
            {
                //Load xml into document:
                String dirName = PathDefines.GetResourcesDataFolder(productName, PathDefines.TEMPLATES_PATH);
                String fullPath = "";
                foreach (string type in PathDefines.TEMPLATE_SUBDIR)
                {
                    fullPath = System.IO.Path.Combine(dirName, type);
                    // A missing folder throws DirectoryNotFoundException, which is caught below
                    // and reported as a false result.
                    string[] fileEntries = Directory.GetFiles(fullPath);

                    String key = "";
                    foreach (string fileName in fileEntries)
                    {
                        // The key is the file name without its extension, so two files that differ
                        // only in extension collide and Add throws, ending the scan with false.
                        // Entries added before that stay in the map, which is not cleared here.
                        key = System.IO.Path.GetFileNameWithoutExtension(fileName);
                        RzLedTemplateInfo templateInfo = new RzLedTemplateInfo();
                        templateInfo.TemplateFile = fileName;
                        // Every template in the same subfolder gets the same number, taken from
                        // the hash code of the folder name.
                        templateInfo.TemplateType = type.GetHashCode();
                        ledTemplateMap.Add(key, templateInfo);
                    }
                }

                return success;
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: Gathering of Templates: " + e.Message);
                success = false;
            }
            return success;
        }
        
        public static RzLayerFile LoadTemplateFile(
            RzLayerEffectManager layerManager,
            RzLedTemplateInfo templateInfo,
            Dictionary<LEDMATRIX, LEDMATRIX> overridesMatrix
            )
        {

            // Template Layers are a special type
            RzTemplateLayerFileStatic layer = new RzTemplateLayerFileStatic();

            try
            {
                // Success?
                if (layer != null)
                {
                    XDocument xDoc = XDocument.Load(templateInfo.TemplateFile);

                    // Load runs before the identity and flags below are set, so those assignments
                    // replace any values Load may have read. The fresh upper-case GUID keeps
                    // repeated loads of one template distinct.
                    layer.Load(xDoc, overridesMatrix);
                    
                    //Make sure this new layer is set these properties
                    layer.Uuid = System.Guid.NewGuid().ToString().ToUpper();//These files must be unique!
                    layer.IsEnabled = true;
                    layer.IsDirty = true;
                    layer.IsShowSelectionOnLoad = true;
                    layer.DoMatchTemplateKeysToGroup = true;

                    // Registration is the last step, so if loading throws, the caught error leaves
                    // the layer returned without ever being added to the manager.
                    layerManager.AddTemplateLayer(layer);
                }
            }
            catch (Exception e)
            {
                ZallaRio.WriteLine("ERROR: Loading Template file: " + e.Message);
            }

            return layer;
        }

    }

}
