/*
 * Plain data holders: a device's name, id, home directory and editions, each edition holding an id
 * and a menu name.
 */
using System.Collections.Generic;

namespace Ixtelin.DataTracking
{
    public class DeviceInfo_EditionItem
    {
        public string EditionId;
        public string MenuName;
    }
    public class DeviceInfo_DeviceItem
    {
        public string Name;
        public string Id;
        public string HomeDirectory;
        public List<DeviceInfo_EditionItem> Editions;
    }
}
