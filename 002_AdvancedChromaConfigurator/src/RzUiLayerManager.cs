using System.Collections.Generic;
using System.Linq;

using Graphics = System.Drawing.Graphics;
using Ixtelin.ChromaCoreManager.Layers;

namespace AdvancedChromaConfigurator
{
    public class RzUiLayerManager
    {
        RzLayerEffectManager _LayerEffectManager;

        public void Initialize(RzLayerEffectManager manager)
        {
            _LayerEffectManager = manager;
        }

        #region Get key info methods
        /// <summary>
        /// Resolves only groups whose KeyInfoItems is still empty. Matched keys are removed from
        /// allkeys, so a key joins only the first group that claims it. Afterwards allkeys holds
        /// only unassigned keys.
        /// </summary>
        public static void MatchKeysToGroup<GroupProperties>(List<Ixtelin.ChromaCoreManager.Common.RzKeyInfo> allkeys, List<GroupProperties> groups) where GroupProperties : Ixtelin.ChromaCoreManager.Layers.RzLayerEffectProperties
        {
            if (groups == null || groups.Count == 0)
                return;

            if (allkeys == null || allkeys.Count == 0)
                return;

            //temporary list used to store the set of keys which
            //we know are used by this layer effect - Optimisation to minimize retrivals from the allkeys collection
            List<Ixtelin.ChromaCoreManager.Common.RzKeyInfo> matchedkeys = new List<Ixtelin.ChromaCoreManager.Common.RzKeyInfo>();

            foreach (var keyset in groups)
            {
                Ixtelin.ChromaCoreManager.Layers.RzLayerEffectProperties key = keyset;

                //Formulate a set of keys that are not in any Key groups
                if (key.KeyInfoItems.Count == 0)
                {
                    matchedkeys.Clear();
                    foreach (Ixtelin.ChromaCoreManager.Common.LayerKeyItem item in key.Keys)
                    {
                        Ixtelin.ChromaCoreManager.Common.RzKeyInfo match = FindMatch(item, allkeys);
                        if (match != null)
                        {
                            key.KeyInfoItems.Add(match);
                            // Links each way: group to key info and key info to group.
                            match.AssociatedGroups.Add(key); //Add a link from key infos to this persistent key group
                            matchedkeys.Add(match);
                        }
                    }

                    //Remove all matched keys from unassigned key group list
                    foreach (var item in matchedkeys)
                    {
                        allkeys.Remove(item);
                    }

                    // The raw key items are cleared even when nothing matched. In that case
                    // KeyInfoItems stays empty and the group's keys are gone.
                    key.Keys.Clear();
                }
            }
        }

        /// <summary>
        /// Linear search by LED matrix position; returns the first key at that X,Y.
        /// </summary>
        private static Ixtelin.ChromaCoreManager.Common.RzKeyInfo FindMatch(Ixtelin.ChromaCoreManager.Common.LayerKeyItem item, List<Ixtelin.ChromaCoreManager.Common.RzKeyInfo> allkeys)
        {
            foreach (Ixtelin.ChromaCoreManager.Common.RzKeyInfo key in allkeys)
            {
                if (key.LedMatrix.X == item.Matrix.X && key.LedMatrix.Y == item.Matrix.Y)
                {
                    return key;
                }
            }
            return null;
        }
        #endregion

        #region one layer at a time methods
        // One Layer at a Time Method 
        public RzLayerFile AddNewLayer(Ixtelin.ChromaCoreManager.Common.RzLayerTypes layertype)
        {
            // Requires Initialize to have been called first, since _LayerEffectManager is used
            // without a null check.
            return _LayerEffectManager.AddNewLayer(layertype);
        }

        public void RemoveLayer(RzLayerFile layer)
        {
            _LayerEffectManager.RemoveLayer(layer);
        }

        #endregion

        public void SetLayerManagerAsDirty()
        {
            // Does nothing before Initialize.
            if (_LayerEffectManager != null)
            {
                _LayerEffectManager.IsDirty = true;
            }
        }

    }
}
