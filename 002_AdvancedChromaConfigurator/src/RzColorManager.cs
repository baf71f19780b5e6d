/*
 * Paints every shape in the selection manager's selected key list with a chosen color; Initialize
 * must run first, because the manager reference stays null until then.
 */
using System.Windows.Media;
using System.Windows.Shapes;

namespace AdvancedChromaConfigurator
{
    public class RzColorManager
    {
        private Color _selectedColor = new Color();
        private RzSelectionManager _selectionManager;
        public Color SelectedColor { 
            get {
                return _selectedColor;
            }
        }               
        public void Initialize(RzSelectionManager selectionManager) {
            _selectionManager = selectionManager;
        }

        public void ApplyColorToSelectedKeyItems(Color clr) {
            foreach (Shape selectedKeyItem in _selectionManager.SelectedKeyItems)
            {
                // Alpha is fixed at 80 of 255, about 31% opacity, whatever alpha clr carries.
                selectedKeyItem.Fill = new SolidColorBrush(Color.FromArgb((byte)80, clr.R, clr.G, clr.B));
            }
        }
    }
}
