/*
 * Caches one GameDbItem per game entry guid. GetDbItem returns null for a null game, returns a
 * cached item whose guid string matches case-insensitively, or otherwise creates, stores and
 * starts a download for a new item.
 */
namespace ZenmeMex {
  using System.Collections.Generic;
  using Ixtelin.DataTracking.Common;
  using ZenmeMex.Views;

  public class RzGameDbFactory {
    IRzViewHost _Host;
    List<GameDbItem> _Items = new List<GameDbItem>();

    public RzGameDbFactory(IRzViewHost host) {
      _Host = host;
    }

    public GameDbItem GetDbItem(GameItem gi) {
      if (gi == null) {
        return null;
      }

      GameDbItem ret_val = null;

      // Look for an existing one first
      string guid_str = gi.EntryGuid.ToString();
      foreach (GameDbItem item in _Items) {
        if (string.Compare(guid_str, item.GuidString, true) == 0) {
          ret_val = item;
          break;
        }
      }

      if (ret_val == null) {
        ret_val = new ZenmeMex.GameDbItem();
        // Stored before Download runs, so later lookups for the same guid reuse this item.
        _Items.Add(ret_val);

        ret_val.Download(guid_str, gi.DefaultAvatarPath, gi.DefaultBackgroundPath);
      }

      return ret_val;
    }
  }
}
