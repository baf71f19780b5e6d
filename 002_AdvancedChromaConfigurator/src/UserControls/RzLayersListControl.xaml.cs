/*
 * Shows the layers as a vertical stack of RzLayerItemControl items in pnlItems, with the newest
 * and topmost layer first. Whenever an item reports that it became active, every other item is
 * deactivated and OnLayerSelectionChanged is raised, unless _SkipSelectionEvents is set. AddItem
 * and RemoveItem attach and detach the same five item handlers. Dragging takes three mouse steps
 * on an item's contents. Button down records the item and the start point; moves past the system
 * drag distance mark the item the drop goes above; button up moves the item and raises
 * OnLayerOrderChanged when its index changed.
 */
namespace AdvancedChromaConfigurator.UserControls
{
    using Ixtelin.ChromaCoreManager.Layers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for RzLayersListControl.xaml: the layer list, top layer first.
    /// Hosts one RzLayerItemControl per layer, keeps one of them active and reorders them by dragging.
    /// </summary>
    public partial class RzLayersListControl : UserControl
    {
        /// <summary>
        /// While true, RaiseSelectionChanged drops OnLayerSelectionChanged; it is set only around
        /// activations that should not be reported and is reset right after them.
        /// </summary>
        private bool _SkipSelectionEvents;
        /// <summary>
        /// The item under the button press; it is null when no press is in progress, and mouse
        /// moves then do nothing.
        /// </summary>
        private RzLayerItemControl _DragItem;
        /// <summary>
        /// The press point in pnlItems coordinates, compared with later moves to decide when a drag
        /// starts.
        /// </summary>
        private Point _DragStart;
        private bool _IsDragging;
        /// <summary>
        /// The item currently showing its insert indicator; it is null when the drop would go to
        /// the bottom or when no drag is shown.
        /// </summary>
        private RzLayerItemControl _DropTarget;

        public RzLayersListControl()
        {
            this.InitializeComponent();
        }

        public event OnLayerSelectionChangedDelegate OnLayerSelectionChanged;

        public event EventHandler OnLayerOrderChanged;

        public event OnLayerSelectionChangedDelegate OnLayerTypeChanged;

        public IRzWindowHost RzWindowHost { get; set; }

        /// <summary>
        /// Counts every child of pnlItems, while Items and GetItems see only the RzLayerItemControl
        /// children.
        /// </summary>
        public int Count
        {
            get
            {
                return this.pnlItems.Children.Count;
            }
        }

        private IEnumerable<RzLayerItemControl> Items
        {
            get
            {
                return this.pnlItems.Children.OfType<RzLayerItemControl>();
            }
        }

        /// <summary>
        /// Puts a new item for the layer on top of the list and makes it the active one.
        /// </summary>
        public RzLayerItemControl AddItem(RzLayerFile layerFile)
        {
            var item = new RzLayerItemControl();
            item.RzWindowHost = this.RzWindowHost;
            item.LayerFile = layerFile;
            item.OnStateChanged += this.item_OnStateChanged;
            item.OnLayerTypeChanged += this.item_OnLayerTypeChanged;
            item.OnContentsLeftButtonDownEvent += this.item_OnContentsLeftButtonDownEvent;
            item.OnContentsMouseMoveEvent += this.item_OnContentsMouseMoveEvent;
            item.OnContentsLeftButtonUpEvent += this.item_OnContentsLeftButtonUpEvent;

            // Index 0 is the top of the list, so each new layer goes above all earlier ones.
            this.pnlItems.Children.Insert(0, item);
            // Comes after the handlers are attached, so a state change raised by the activation
            // reaches item_OnStateChanged.
            item.ActivateState();

            return item;
        }

        public void RemoveItem(RzLayerItemControl item)
        {
            // Detaches exactly the handlers that AddItem attached; no other item is activated here
            // when the removed one was active.
            item.OnStateChanged -= this.item_OnStateChanged;
            item.OnLayerTypeChanged -= this.item_OnLayerTypeChanged;
            item.OnContentsLeftButtonDownEvent -= this.item_OnContentsLeftButtonDownEvent;
            item.OnContentsMouseMoveEvent -= this.item_OnContentsMouseMoveEvent;
            item.OnContentsLeftButtonUpEvent -= this.item_OnContentsLeftButtonUpEvent;

            this.pnlItems.Children.Remove(item);
        }

        /// <summary>
        /// The layers in list order, top layer first.
        /// </summary>
        public List<RzLayerFile> GetItems()
        {
            return this.Items.Select(item => item.LayerFile).ToList();
        }

        /// <summary>
        /// Makes the top item the active one; with <paramref name="raiseEvent"/> the selection is reported
        /// even when that item was already active.
        /// </summary>
        public void SelectFirst(bool raiseEvent)
        {
            RzLayerItemControl first = this.Items.FirstOrDefault();
            if (first == null)
            {
                return;
            }

            // When raiseEvent is false, the flag hides the report from either branch below; it is
            // cleared again afterwards in both cases.
            this._SkipSelectionEvents = !raiseEvent;
            // An item that is already active is reported directly rather than activated again.
            if (first.IsActive)
            {
                this.RaiseSelectionChanged(first);
            }
            else
            {
                first.ActivateState();
            }
            this._SkipSelectionEvents = false;
        }

        public void Clear()
        {
            // Copies the items first, because RemoveItem changes pnlItems.Children while the loop
            // runs.
            foreach (RzLayerItemControl item in this.Items.ToList())
            {
                this.RemoveItem(item);
            }
        }

        private void RaiseSelectionChanged(RzLayerItemControl item)
        {
            if (!this._SkipSelectionEvents && this.OnLayerSelectionChanged != null)
            {
                this.OnLayerSelectionChanged(this, item);
            }
        }

        private void item_OnStateChanged(object sender, EventArgs e)
        {
            var item = (RzLayerItemControl)sender;
            // Deactivations also arrive here and are ignored, so only an item becoming active
            // starts the loop and the report.
            if (!item.IsActive)
            {
                return;
            }

            foreach (RzLayerItemControl other in this.Items)
            {
                if (other != item)
                {
                    other.DeactivateState();
                }
            }

            this.RaiseSelectionChanged(item);
        }

        private void item_OnLayerTypeChanged(object sender, EventArgs e)
        {
            var item = (RzLayerItemControl)sender;

            // The item whose type changed becomes the active one; the host builds its panel.
            this._SkipSelectionEvents = true;
            item.ActivateState();
            this._SkipSelectionEvents = false;

            if (this.OnLayerTypeChanged != null)
            {
                this.OnLayerTypeChanged(this, item);
            }
        }

        private void item_OnContentsLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
            this._DragItem = (RzLayerItemControl)sender;
            this._DragStart = e.GetPosition(this.pnlItems);
            // A new press always starts undragged; later mouse moves decide whether it becomes a
            // drag.
            this._IsDragging = false;
        }

        private void item_OnContentsMouseMoveEvent(object sender, MouseEventArgs e)
        {
            if (this._DragItem == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point pos = e.GetPosition(this.pnlItems);
            if (!this._IsDragging)
            {
                // Only vertical travel counts; once past the threshold, the drag stays on until
                // the button is released.
                if (Math.Abs(pos.Y - this._DragStart.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                this._IsDragging = true;
            }

            // The drop goes above the item under the mouse (none: to the bottom).
            RzLayerItemControl target = null;
            // Takes the first item in list order whose bottom edge is below the mouse. Example
            // with items 30 px tall at tops 0, 30 and 60: at y 45 the second item matches (45 <
            // 60), so the drop goes above it; at y 100 none matches, and the drop goes to the
            // bottom.
            foreach (RzLayerItemControl item in this.Items)
            {
                double top = item.TranslatePoint(new Point(0, 0), this.pnlItems).Y;
                if (pos.Y < top + item.ActualHeight)
                {
                    target = item;
                    break;
                }
            }

            // The indicator is touched only when the target changes, so one item at most shows it.
            if (target != this._DropTarget)
            {
                if (this._DropTarget != null)
                {
                    this._DropTarget.InsertIndicator.Visibility = Visibility.Hidden;
                }
                this._DropTarget = target;
                if (this._DropTarget != null)
                {
                    this._DropTarget.InsertIndicator.Visibility = Visibility.Visible;
                }
            }
        }

        private void item_OnContentsLeftButtonUpEvent(object sender, MouseButtonEventArgs e)
        {
            RzLayerItemControl dragItem = this._DragItem;
            RzLayerItemControl target = this._DropTarget;
            bool wasDragging = this._IsDragging;

            if (target != null)
            {
                target.InsertIndicator.Visibility = Visibility.Hidden;
            }
            // Drag state is cleared before the early return, so a plain click leaves nothing
            // behind for the next press.
            this._DragItem = null;
            this._DropTarget = null;
            this._IsDragging = false;

            // Nothing moves for a click without a drag, or when the item is dropped on itself.
            if (!wasDragging || dragItem == null || target == dragItem)
            {
                return;
            }

            int oldIndex = this.pnlItems.Children.IndexOf(dragItem);
            // Removing first means the target's index is taken without the dragged item. Example
            // with A, B, C, D: dragging D onto B gives old index 3 and B's index 1 after removal,
            // so the order becomes A, D, B, C. Dragging A onto B gives old index 0 and new index
            // 0, so the order is unchanged and no event is raised.
            this.pnlItems.Children.Remove(dragItem);
            int newIndex = target != null ? this.pnlItems.Children.IndexOf(target) : this.pnlItems.Children.Count;
            this.pnlItems.Children.Insert(newIndex, dragItem);

            if (newIndex != oldIndex && this.OnLayerOrderChanged != null)
            {
                this.OnLayerOrderChanged(this, new EventArgs());
            }
        }
    }
}
