/*
 * Holds one tier entry, a level and a UUID, with the UUID empty until set.
 */
namespace Ixtelin.ChromaCoreManager.Layers
{
    internal class TierInfoItem
    {
        public TierInfoItem()
        {
        }

        public TierInfoItem(int level, string uuid)
        {
            Level = level;
            Uuid = uuid;
        }

        public int Level;
        public string Uuid = "";
    }
}
