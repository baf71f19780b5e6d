/*
 * Abstract base that holds a FrontEndManager behind a plain read/write property and an IRzViewHost
 * stored by Initialize; both fields are protected, so derived classes use them directly.
 */
namespace ZenmeMex
{
    using Ixtelin.DataTracking.Common.Stats;
    using Ixtelin.DataTracking.FrontEnd;
    using Ixtelin.DataTracking.Common;
    using ZenmeMex.UserControls;
    using ZenmeMex.Views;

    public abstract class RzMapFactoryBase
    {
        protected FrontEndManager _TheManager;
        public FrontEndManager TheManager
        {
            get
            {
                return _TheManager;
            }
            set
            {
                _TheManager = value;
            }
        }

        protected IRzViewHost _Host;

        public void Initialize(IRzViewHost host)
        {
            _Host = host;
        }
    }
}
