using AdvancedChromaConfigurator.UserControls;
using AdvancedChromaConfigurator.UserControls.PopupControls;
using Ixtelin.ChromaCoreManager.Common;
using Ixtelin.ChromaCoreManager.Layers;
using Ixtelin.DataTracking.Logs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace AdvancedChromaConfigurator.DevicePanels
{
    /// <summary>
    /// Interaction logic for RzKeyboardPanel.xaml
    /// </summary>
    public partial class RzKeyboardPanel : RzBaseDevicePanel
    {
        //
        // used for building select queue when dragging the selection rectangle
        private List<RzShape> _PendingSelections = new List<RzShape>();

        /// <summary>
        /// RzDetailIndicatorPopupControl.RzWindowHost is set through the type, so each call
        /// replaces the host used by every popup of that type.
        /// </summary>
        public static RzKeyboardPanel GeneratePanel(IRzWindowHost host)
        {
            RzKeyboardPanel panel = new RzKeyboardPanel();
            panel._RzWindowHost = host;
            
            //
            // Initialize Detail Indicator
            RzDetailIndicatorPopupControl.RzWindowHost = host;
            return panel;
        }
        public RzKeyboardPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Keys are drawn and the host is told the panel has loaded only when the image loaded.
        /// </summary>
        private void RzKeyboardPanel_Loaded_1(object sender, RoutedEventArgs e)
        {
            //
            // on load, draw the keyboard image and then draw the keys on top of the image
            if (this.DrawKeyboardImg()==true)
            {
                DrawKBKeys();
                if (this._RzWindowHost != null)
                {
                    this._RzWindowHost.OnDevicePanelLoaded();
                };
            }
        }

        /// <summary>
        /// A missing host, a missing file or bad XAML all end in the catch block. There the blank
        /// keyboard and the failure image are shown, and false is returned.
        /// </summary>
        public bool DrawKeyboardImg()
        {
            bool isLoaded = true;
            try
            {
                String imagePath = System.IO.Path.Combine(PathDefines.GetDeviceDataDirectory(this._RzWindowHost.TheManager.KBInfo.ProductName, PathDefines.SKINS_PATH), this._RzWindowHost.TheManager.KBInfo.KBImageFile);
                UIElement keyboardImage;
                System.IO.FileStream stream = new System.IO.FileStream(imagePath, System.IO.FileMode.Open);
                keyboardImage = (UIElement)XamlReader.Load(stream);
                stream.Close();
                KeyboardPanel.Children.Add(keyboardImage);
            }
            catch (Exception ex)
            {
                ZallaRio.WriteLine("ERROR: Could not load keyboard image : " + ex.Message);
                imgBlankKeyboard.Visibility = Visibility.Visible;
                ImageFailedToLoad.Visibility = Visibility.Visible;
                isLoaded = false;
            }
            return isLoaded;
        }

        private void DrawKBKeys()
        {
            // Clears any selection state left from an earlier drawing before the shapes are
            // created.
            RemoveSelection();
            // A working copy of the map. Each entry that matches is removed, so an LED position
            // goes to at most one key: the first one in KeyInfoList order that matches.
            List<KeyValuePair<KeyboardDefines.LEDMATRIX, String>> ledMatrixEntries = this._RzWindowHost.TheManager.LedMatrixMap.ToList();
            foreach (RzKeyInfo keyinfo in this._RzWindowHost.TheManager.KBInfo.KeyInfoList)
            {
                RzShape shape = new RzShape();
                shape.IsShowingIndicator = false;
                // Polygon keys are placed at the top-left of Rect, and the indicator is put at the
                // middle of the bottom edge in the polygon's own point coordinates.
                if (keyinfo.PointList.Count > 0)
                {
                    shape.HorizontalAlignment = HorizontalAlignment.Left;
                    shape.VerticalAlignment = VerticalAlignment.Center;
                    PointCollection points = new PointCollection();
                    foreach (System.Drawing.Point pt in keyinfo.PointList)
                    {
                        points.Add(new Point(pt.X, pt.Y));
                    }
                    shape.Points = points;

                    //
                    // find the lowest point and another point on the same bottom edge to center the indicator between them
                    double bottomY = 0.0;
                    // bottomY starts at 0 and the test is strict. The first point with the
                    // greatest Y wins, and if no Y is above 0, index 0 is kept.
                    int bottomIndex = 0;
                    int otherBottomIndex = 0;
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (bottomY < points[i].Y)
                        {
                            bottomY = points[i].Y;
                            bottomIndex = i;
                        }
                    }
                    // If only one point has the lowest Y, otherBottomIndex stays 0 and the
                    // indicator falls between that point and the first point.
                    for (int j = 0; j < points.Count; j++)
                    {
                        if (j != bottomIndex && points[j].Y == bottomY)
                        {
                            otherBottomIndex = j;
                            break;
                        }
                    }
                    Canvas.SetLeft(shape, keyinfo.Rect.Left);
                    Canvas.SetTop(shape, keyinfo.Rect.Top);
                    // For points (0,0),(40,0),(40,30),(0,30): bottomY is 30, bottomIndex is 2 and
                    // otherBottomIndex is 3, so the indicator sits at (20,30).
                    Canvas.SetLeft(shape.IndicatorPoint, (points[bottomIndex].X + points[otherBottomIndex].X) / 2.0);
                    Canvas.SetTop(shape.IndicatorPoint, bottomY);
                }
                else
                {
                    shape.Width = keyinfo.Rect.Width;
                    shape.Height = keyinfo.Rect.Height;
                    Canvas.SetLeft(shape, keyinfo.Rect.Left);
                    Canvas.SetTop(shape, keyinfo.Rect.Top);
                    // The indicator goes at the bottom centre of the key's rectangle. For
                    // Rect(100,50,40,30) it sits at (120,80).
                    Canvas.SetLeft(shape.IndicatorPoint, keyinfo.Rect.Left + keyinfo.Rect.Width / 2);
                    Canvas.SetTop(shape.IndicatorPoint, keyinfo.Rect.Top + keyinfo.Rect.Height);
                }
                shape.Fill = Brushes.Transparent;
                shape.MouseDown += new MouseButtonEventHandler(RzShape_MouseDown);
                // The Space key is created with its effect disabled.
                if (keyinfo.KBDefID == "Space")
                {
                    shape.IsEffectEnabled = false;
                }

                //
                // assign the led matrix position that matches this key
                foreach (KeyValuePair<KeyboardDefines.LEDMATRIX, String> entry in ledMatrixEntries)
                {
                    if (keyinfo.KBDefID == entry.Value || keyinfo.MappingID == entry.Value)
                    {
                        keyinfo.LedMatrix = entry.Key;
                        // Removing from the list inside the foreach only works because the loop
                        // breaks right away. Without the break, the enumerator would throw on its
                        // next step.
                        ledMatrixEntries.Remove(entry);
                        break;
                    }
                }
                // The override is matched on X and Y. There is no break, so if more than one
                // override key matches, the last one enumerated wins.
                foreach (KeyboardDefines.LEDMATRIX matrix in this._RzWindowHost.TheManager.LedMatrixOverridesMap.Keys)
                {
                    if (matrix.X == keyinfo.LedMatrix.X && matrix.Y == keyinfo.LedMatrix.Y)
                    {
                        KeyboardDefines.LEDMATRIX overrideMatrix = new KeyboardDefines.LEDMATRIX();
                        overrideMatrix.X = this._RzWindowHost.TheManager.LedMatrixOverridesMap[matrix].X;
                        overrideMatrix.Y = this._RzWindowHost.TheManager.LedMatrixOverridesMap[matrix].Y;
                        keyinfo.OverrideLedMatrix = overrideMatrix;
                    }
                }
                shape.Tag = keyinfo;
                shape.KeyInfo = keyinfo;
                shape.IsSelected = false;
                shape.MouseEnter += new MouseEventHandler(uiShape_MouseEnter);
                shape.MouseLeave += new MouseEventHandler(uiShape_MouseLeave);
                // The Host back-reference is how SelectAllItemsFromGroup and
                // LoadLayerSettingsBasedOnType find a key's shape from the key info.
                keyinfo.Host = shape;
                _AllKeyItems.Add(shape);
                _AllKeyInfo.Add(keyinfo);
                KeyboardPanel.Children.Add(shape);
            }
            // This must run after the loop, because it matches keys from _AllKeyInfo, which the
            // loop fills.
            LoadGroupAssociations(this._RzWindowHost.TheManager.LayerManager.Items);
        }

        /// <summary>
        /// A double click selects the whole group of the clicked key. Ctrl+click toggles one key. A
        /// plain click on an unselected key makes it the only selection, and a plain click on an
        /// already selected key changes nothing.
        /// </summary>
        private void RzShape_MouseDown(object sender, MouseButtonEventArgs e)
        {
            RzShape shape = sender as RzShape;
            if (shape == null || shape.KeyInfo == null){
                return;
            }

            // The first click of a double click has already gone through the single-click branch
            // below.
            if (e.ClickCount == 2)
            {
                //
                // double click will select the current memeber and all similar members around it
                this.ClearSelections();
                // A key with no active group gives null, which leaves the selection empty after
                // the clear above.
                RzLayerEffectProperties groupActive = shape.KeyInfo.ActiveGroup;
                SelectAllItemsFromGroup(groupActive);
                this._RzWindowHost.RefreshPresetSelection();
            }
            //
            // HANDLE CTRL+CLICK ADDITION OF MEMBER TO QUEUE
            else if ((Keyboard.IsKeyDown(Key.LeftCtrl) == true) || (Keyboard.IsKeyDown(Key.RightCtrl) == true))
            {
                //
                // CTRL+CLICK IS USED TO ADD ITEMS INTO THE ALREADY SELECTED ITEMS
                if (shape.IsSelected == true)
                {
                    shape.IsSelected = false;
                    this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shape, true);
                }
                else
                {
                    shape.IsSelected = true;
                    this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape, true);
                };
                this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
                this._RzWindowHost.RefreshPresetSelection();
            }
            else
            {
                //
                //CLICK ON IT WITHOUT CTRL WILL REMOVE ALL OTHER SELECTIONS AND THEN SELECT THIS ITEM
                if (shape.IsSelected == false)
                {
                    this.ClearSelections();
                    shape.IsSelected = true;
                    this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape, true);
                    this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
                    this._RzWindowHost.RefreshPresetSelection();
                }
            }

            // Marking the event handled keeps the panel's own MouseDown from running, so a press
            // on a key never starts a drag rectangle or clears the selection a second time.
            e.Handled = true;
        }

        /// <summary>
        /// Keys whose Host is not an RzShape are skipped. A single selection-changed event is
        /// raised after all additions, and none is raised for a null group.
        /// </summary>
        void SelectAllItemsFromGroup(RzLayerEffectProperties group)
        {
            if (group != null)
            {
                RzShape shapeInfo;
                foreach (RzKeyInfo keyinfo in group.KeyInfoItems)
                {
                    shapeInfo = keyinfo.Host as RzShape;
                    if (shapeInfo != null)
                    {
                        this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shapeInfo, true);
                        shapeInfo.IsSelected = true;
                    }
                }
                this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
            }
        }


        private bool isLeftMouseButtonDownOnWindow = false;
        private bool isDraggingSelectionRect = false;
        private Point origMouseDownPoint;

        /// <summary>
        /// Movement up to 5 units from the press point still counts as a click. From (100,100),
        /// moving to (103,104) is exactly 5 and stays a click, while (104,104) is about 5.66 and
        /// starts a drag.
        /// </summary>
        private static readonly double DRAG_THRESHOLD = 5.0;
        

        /// <summary>
        /// This is only reached when the press did not land on a key, because RzShape_MouseDown
        /// handles its event. Capturing the mouse keeps moves and the release reported when the
        /// pointer leaves the panel.
        /// </summary>
        private void RzKeyboardPanel_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {

                isLeftMouseButtonDownOnWindow = true;
                origMouseDownPoint = e.GetPosition(this);

                if (Keyboard.IsKeyDown(Key.LeftCtrl) == false && Keyboard.IsKeyDown(Key.RightCtrl) == false)
                {
                    this.ClearSelections();
                }

                //
                // ensure pending selection is cleared and recenter the translated locations to the base panel
                _PendingSelections.Clear();
                // Each key's top-left corner is cached in panel coordinates at press time. The
                // rectangle test for non-polygon keys uses this cached value for the whole drag.
                Point pt1;
                foreach (RzShape shape in _AllKeyItems)
                {
                    pt1 = new Point(0, 0);
                    shape.TranslatedLocation = shape.TranslatePoint(pt1, this);
                }

                this.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// A release with no drag still raises a selection change, even if the press changed
        /// nothing.
        /// </summary>
        private void RzKeyboardPanel_MouseUp_1(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left )
            {
                if (isDraggingSelectionRect == true)
                {
                    isDraggingSelectionRect = false;
                    DragSelectionCanvas.Visibility = Visibility.Collapsed;
                    e.Handled = true;
                }
                else
                {
                    //
                    // THIS IS A SINGLE CLICK WITH NO MOVEMENT -- 
                    this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
                }
                // Capture is released only if the press started on the panel and not on a key.
                if (isLeftMouseButtonDownOnWindow == true)
                {
                    isLeftMouseButtonDownOnWindow = false;
                    this._RzWindowHost.RefreshPresetSelection();
                    this.ReleaseMouseCapture();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Mouse Move Position Tracking:
        /// 
        /// The mouse down captures the mouse, so mouse movements outside of the user control keep being reported while dragging.
        /// The drag rectangle has a fixed corner at origMouseDownPoint.
        /// When the mouse is outside the client area, the other corner is clamped to the edge of the client area:
        ///     If the mouse is vertically or horizontally outside of the client area, then the clamp is only for either x or y.
        ///     If the mouse is outside of the client area diagonally, then it clamps both x and y.
        ///     If the mouse is inside the client area, the mouse position is used as it is.
        ///     
        /// Once the mouse has moved further than the drag threshold from the mouse down point, dragging starts and the
        /// selection rectangle is shown.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RzKeyboardPanel_MouseMove_1(object sender, MouseEventArgs e)
        {
            if (isDraggingSelectionRect == true)
            {
                // HitTest returns null for any point over nothing hit-testable, not just points
                // outside the panel. Such points go through the clamping below.
                Point pt1 = e.GetPosition(this);

                //
                // when user draggin the mouse outside of the physical canvas, the mouse position is compensated for making the selection rectangle
                // slightly appear the user has the mouse somewhere outside the window.
                //
                if (VisualTreeHelper.HitTest(this, pt1) != null)
                {
                    //
                    // WITHIN BOUNDS OF THE BODY
                    //
                    UpdateDragSelectionRect(origMouseDownPoint, pt1);
                }
                else
                {
                    //
                    // OUTSIDE OF THE CLIENT BOUNDS:
                    Double newX = 0.0;
                    Double newY = 0.0;

                    //
                    // MOVE VERTICALLY
                    if ((pt1.X < 0) && (pt1.Y < this.ActualHeight))
                    {
                        newX = 0 ;
                        newY = pt1.Y;
                    }
                    else if ((pt1.X < this.ActualWidth) && (pt1.Y < 0))
                    {
                        newX = pt1.X;
                        newY = 0;
                    };

                    if ((pt1.X > this.ActualWidth) && (pt1.Y < this.ActualHeight))
                    {
                        newX = this.ActualWidth;
                        newY = pt1.Y;
                    }
                    else if ((pt1.X < this.ActualWidth) && (pt1.Y > this.ActualHeight))
                    {
                        newX = pt1.X;
                        newY = this.ActualHeight;
                    }

                    //
                    // if the x-axis is completely outside of the area, then clamp the x-to zer0
                    // MOVE DIAGONALLY
                    if ((pt1.X < 0) && (pt1.Y < 0))
                    {
                        newX = 0.0;
                        newY = 0.0;
                    }
                    else if ((pt1.X > this.ActualWidth) && (pt1.Y < 0))
                    {
                        newX = this.ActualWidth;
                        newY = 0.0;
                    }
                    else if ((pt1.X > this.ActualWidth) && (pt1.Y > this.ActualHeight))
                    {
                        newX = this.ActualWidth;
                        newY = this.ActualHeight;
                    }
                    else if ((pt1.X < 0) && (pt1.Y > this.ActualHeight))
                    {
                        newX = 0.0;
                        newY = this.ActualHeight;
                    };

                    // The diagonal checks run after the single-axis ones and overwrite them. For
                    // (-20,-10), the first check gives (0,-10) and the diagonal check then gives
                    // (0,0). With an 800 by 300 panel, (-20,150) becomes (0,150) and (900,-10)
                    // becomes (800,0).
                    UpdateDragSelectionRect(origMouseDownPoint, new Point(newX, newY));
                };
                ApplyDragSelectionRect();
                this._RzWindowHost.RefreshPresetSelection();
                e.Handled = true;
            }
            else if (isLeftMouseButtonDownOnWindow == true)
            {
                Point curMouseDownPoint = e.GetPosition(this);
                Vector dragVector = curMouseDownPoint - origMouseDownPoint;
                double dragdistance = Math.Abs(dragVector.Length);
                if (dragdistance > DRAG_THRESHOLD)
                {
                    isDraggingSelectionRect = true;
                    InitDragSelectionRect(origMouseDownPoint, curMouseDownPoint);
                }

                e.Handled = true;
            }
        }

        /// <summary>
        /// Draws the rectangle before showing it, so it never appears at a stale position.
        /// </summary>
        private void InitDragSelectionRect(Point pt1, Point pt2)
        {
            
            UpdateDragSelectionRect(pt1, pt2);
            DragSelectionCanvas.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Normalises the two corners so that width and height are never negative. From (50,80) to
        /// (20,30), the rectangle is x 20, y 30, width 30, height 50.
        /// </summary>
        private void UpdateDragSelectionRect(Point pt1, Point pt2)
        {
            double x , y , width , height ;
            if (pt2.X < pt1.X)
            {
                x = pt2.X;
                width = pt1.X - pt2.X;
            }
            else
            {
                x = pt1.X;
                width = pt2.X - pt1.X;
            }

            if (pt2.Y < pt1.Y)
            {
                y = pt2.Y;
                height = pt1.Y - pt2.Y;
            }
            else
            {
                y = pt1.Y;
                height = pt2.Y - pt1.Y;
            }

            Canvas.SetLeft(DragSelectionBorder, x);
            Canvas.SetTop(DragSelectionBorder, y);
            DragSelectionBorder.Width = width;
            DragSelectionBorder.Height = height;
        }

        private void ApplyDragSelectionRect()
        {
            // Called on every mouse move while dragging. Keys picked up by the previous move are
            // first deselected, then the whole keyboard is tested again. This is what deselects a
            // key when the rectangle shrinks away from it.
            Rect dragSelectionBounds = new Rect(Canvas.GetLeft(DragSelectionBorder), Canvas.GetTop(DragSelectionBorder), DragSelectionBorder.Width, DragSelectionBorder.Height);

            foreach (RzShape shape in _PendingSelections)
            {
                shape.IsSelected = false;
                this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shape, true);
            }
            _PendingSelections.Clear();

            // OfType leaves out the keyboard image and other children. ToList takes a snapshot of
            // the children before selection flags change.
            foreach (RzShape shape in KeyboardPanel.Children.OfType<RzShape>().ToList())
            {
                Boolean selectedobject = false;
                if (shape.IsPolygon == true)
                {
                    Boolean IsPolyTypeAllWithin = true;
                    foreach (Point pt in shape.Points)                 
                    {
                        // Polygon keys translate each point live instead of using the cached
                        // location. Every point must lie inside the rectangle, and the first point
                        // outside ends the test.
                        Point panelPoint = shape.TranslatePoint(pt, this);
                        if (dragSelectionBounds.Contains(panelPoint))
                        {                           
                            IsPolyTypeAllWithin = true;                          
                        }
                        else
                        {
                            IsPolyTypeAllWithin = false;
                            break;
                        }
                    }
                    selectedobject = IsPolyTypeAllWithin;
                }
                else
                {
                    //
                    // NON-POLYGONAL SHAPES CONSISTANT AS RECTANGLES
                    Point translatedLocation = shape.TranslatedLocation;
                    // A rectangular key is picked only if the rectangle contains its whole bounds,
                    // not if it merely overlaps them.
                    Rect rect1 = new Rect(translatedLocation.X, shape.TranslatedLocation.Y, shape.ActualWidth, shape.ActualHeight);
                    selectedobject = dragSelectionBounds.Contains(rect1);
                }
                if (selectedobject == true)
                {
                    if ((Keyboard.IsKeyDown(Key.LeftCtrl) == true) || (Keyboard.IsKeyDown(Key.RightCtrl) == true))
                    {
                        //
                        // If using CTRL while clicking on multiple keys, clicking already selected key will cause it to deselect.
                        //
                        if (shape.IsSelected && shape.bAllowSelect == true)
                        {
                            shape.IsSelected = false;
                            shape.bAllowSelect = false;
                            this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shape,false);
                            _PendingSelections.Remove(shape);
                        }
                        else if (shape.bAllowSelect == true)
                        {
                            shape.IsSelected = true;
                            this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape,false);
                            _PendingSelections.Add(shape);
                        }
                    }
                    else
                    {
                        shape.IsSelected = true;
                        this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape,false);
                        _PendingSelections.Add(shape);
                    }

                }
                else
                {
                    // Until this runs, a key that a ctrl-drag deselected stays deselected and is
                    // not in _PendingSelections, so the undo step above leaves it alone.
                    shape.bAllowSelect = true;    //allow reselection after leaving rect
                }
            }
        }

        public void ClearAllKeyFill()
        {
            foreach (RzShape keyItem in _AllKeyItems)
            {
                keyItem.Fill = keyItemNormal.Stroke;
            }
        }

        public void ClearAllKeyAttachedProperties()
        {
            foreach (RzShape keyItem in _AllKeyItems)
            {
                keyItem.KeyInfo.ActiveGroup = null;
                keyItem.IsShowingIndicator = false;
                keyItem.Fill = Brushes.Transparent;
            }
        }

        /// <summary>
        /// With ctrl held, only the visual flags are cleared and the SelectionManager keeps its
        /// list. Without ctrl, both are cleared.
        /// </summary>
        public void RemoveSelection()
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl) == false) && (Keyboard.IsKeyDown(Key.RightCtrl)==false))
            {
                this.ClearSelections();
            }
            else
            {
                foreach (RzShape shape in _AllKeyItems)
                {
                    shape.IsSelected = false;
                }
            }
        }

        public void ClearSelections()
        {
            foreach (RzShape shape in _AllKeyItems)
            {
                shape.IsSelected = false;
                this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shape, true);
            }
        }

        /// <summary>
        /// These lists are static, so every panel instance shares them. This method and DrawKBKeys
        /// only ever add to them.
        /// </summary>
        static List<RzShape> _AllKeyItems = new List<RzShape>();
        public static List<RzShape> AllKeyItems
        {
            // Returns a copy, so callers can iterate while selection changes. AllKeyInfo below
            // returns the live list.
            get { return _AllKeyItems.ToList(); }
        }

        static List<RzKeyInfo> _AllKeyInfo = new List<RzKeyInfo>();
        public static List<RzKeyInfo> AllKeyInfo
        {
            get { return _AllKeyInfo; }
        }

        public void ApplyPresetSelection(String presetID, Boolean isCheck)
        {
            if (_RzWindowHost == null)
            {
                return;
            }
            // presetID must be a key of LedKeyPresetsMap, including the all-keys preset, or the
            // indexer throws before anything else runs.
            List<KeyboardDefines.LEDMATRIX> presetInfo = _RzWindowHost.TheManager.LedKeyPresetsMap[presetID];
            if (presetID == XMLDefines.XMLV_ALL)
            {
                this.SelectAllKeys(isCheck);
                this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
                return;
            }

            var shapes = this._RzWindowHost.SelectionManager.GetKeyPresets_SelectionInfoList(presetID);

            // When no keys match the preset, this returns without raising a selection change.
            if (shapes.Count == 0)
            {
                return;
            }

            RzShape shapeInfo;
            foreach (var shape in shapes)
            {
                //
                // find corresponding key item based on list of selection
                shapeInfo = _AllKeyItems.Find(s => s.Equals(shape));
                if (shapeInfo != null && shapeInfo.KeyInfo != null)
                {
                    if (isCheck == true)
                    {
                        shapeInfo.IsSelected = true;
                        this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shapeInfo, true);                        
                    }
                    else
                    {
                        shapeInfo.IsSelected = false;
                        this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shapeInfo, true);                       
                    }
                }
            }
            this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
        }

        /// <summary>
        /// Does not raise a selection change; callers do that when they need it.
        /// </summary>
        public void SelectAllKeys(Boolean selected)
        {
            //
            // select all keys:
            foreach (RzShape shape in RzKeyboardPanel.AllKeyItems)
            {
                if (selected == true)
                {
                    shape.IsSelected = true;
                    this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape, true);
                }
                else
                {
                    shape.IsSelected = false;
                    this._RzWindowHost.SelectionManager.RemoveSelectedKeyItem(shape, true);
                }
            }
        }

        /// <summary>
        /// Only selected keys that belong to a group are changed. AbstainKey runs before
        /// ActiveGroup is cleared, because it needs the group reference.
        /// </summary>
        public void ClearKeySettings(RzLayerFile layer)
        {
            if (this._RzWindowHost == null || this._RzWindowHost.SelectionManager.SelectedKeyItems.Count() == 0)
            {
                return;
            }
            Boolean isSomethingChanged = false;
            foreach (RzShape shape in this._RzWindowHost.SelectionManager.SelectedKeyItems)
            {
                if (shape.KeyInfo.ActiveGroup != null)
                {
                    shape.KeyInfo.ActiveGroup.AbstainKey(shape.KeyInfo);
                    shape.KeyInfo.ActiveGroup = null;
                    shape.IsShowingIndicator = false;
                    shape.Fill = Brushes.Transparent;
                    isSomethingChanged = true;
                }
            }
            // Regrouping, the dirty flags and the selection event only happen when at least one
            // key actually left a group.
            if (isSomethingChanged == true)
            {
                layer.OrganizeGroupings();
                layer.IsDirty = true;
                this._RzWindowHost.TheManager.LayerManager.IsDirty = true;
                this._RzWindowHost.SelectionManager.TriggerSelectionChanged();
            }
        }

        public void LoadLayerSettings()
        {
            // Clears the previous layer's groups, fills and indicators first, so keys that are not
            // in the new layer end up blank. Layer types missing from the switch are left with
            // everything cleared.
            this.ClearAllKeyAttachedProperties();
            if (this._RzWindowHost != null && this._RzWindowHost.ActiveLayerFile != null)
            {
                switch(this._RzWindowHost.ActiveLayerFile.LayerType)
                {
                    case RzLayerTypes.Ripple:
                        {
                            RzLayerFileRipple layerFile = (RzLayerFileRipple)this._RzWindowHost.ActiveLayerFile;
                            LoadLayerSettingsBasedOnType<RzLayerFileRipple, RzLayerEffectRippleProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.Fire:
                        {
                            RzLayerFileFire layerFile = (RzLayerFileFire)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileFire, RzLayerEffectFireProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.Static:
                        {
                            RzLayerFileStatic layerFile = (RzLayerFileStatic)this._RzWindowHost.ActiveLayerFile;
                            // The flag is cleared before matching, so template keys are matched to
                            // groups only once per layer file.
                            if (layerFile.DoMatchTemplateKeysToGroup == true)
                            {
                                layerFile.DoMatchTemplateKeysToGroup = false;
                                RzUiLayerManager.MatchKeysToGroup<RzLayerEffectStaticProperties>(RzKeyboardPanel._AllKeyInfo.ToList(), layerFile.Groups);
                            };
                            // Static layers pass false, so keys in a Static group without a color
                            // preview never show the indicator.
                            this.LoadLayerSettingsBasedOnType<RzLayerFileStatic, RzLayerEffectStaticProperties>(layerFile.Groups, false);
                            return;
                        }
                    case RzLayerTypes.Wave:
                        {
                            RzLayerFileWave layerFile = (RzLayerFileWave)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileWave, RzLayerEffectWaveProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.Breathing:
                        {
                            RzLayerFileBreathing layerFile = (RzLayerFileBreathing)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileBreathing, RzLayerEffectBreathingProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.Reactive:
                        {
                            RzLayerFileReactive layerFile = (RzLayerFileReactive)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileReactive, RzLayerEffectReactiveProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.SpectrumCycling:
                        {
                            RzLayerFileSpectrum layerFile = (RzLayerFileSpectrum)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileSpectrum, RzLayerEffectSpectrumProperties>(layerFile.Groups, true);
                            return;
                        }
                    case RzLayerTypes.Starlight:
                        {
                            RzLayerFileStarlight layerFile = (RzLayerFileStarlight)this._RzWindowHost.ActiveLayerFile;
                            this.LoadLayerSettingsBasedOnType<RzLayerFileStarlight, RzLayerEffectStarlightProperties>(layerFile.Groups, true);
                            return;
                        }
                }
            }
        }

        public bool SkipSelectionClear = false;

        /// <summary>
        /// Returns the layer's show-selection-on-load flag, or false if the layer does not
        /// implement the interface. For Static layers the flag is cleared once it is read, so the
        /// selection is only shown on the first load.
        /// </summary>
        private Boolean GetLayerSelectionProperties(IRzLayerFileSelectionProperties layerFile, RzLayerTypes layerType)
        {
            Boolean isShowSelection = false;
            if (layerFile == null)
            {
                return false;
            }

            isShowSelection = layerFile.IsShowSelectionOnLoad;
            switch (layerType)
            {
                case RzLayerTypes.Static:
                    {
                        layerFile.IsShowSelectionOnLoad = false;
                        break;
                    }
            }
            return isShowSelection;
        }

        private void LoadLayerSettingsBasedOnType<RzLayerFileType,RzLayerEffectPropertiesType>(List<RzLayerEffectPropertiesType> groups, Boolean showindicator) where RzLayerFileType : RzLayerFile  where RzLayerEffectPropertiesType : RzLayerEffectProperties 
        {
            RzLayerFileType layerFile = (RzLayerFileType)this._RzWindowHost.ActiveLayerFile;
            // With SkipSelectionClear set, the flag is not read at all, so a Static layer keeps
            // its show-selection-on-load setting for a later load.
            Boolean isShowSelection = SkipSelectionClear ? false : this.GetLayerSelectionProperties(layerFile as IRzLayerFileSelectionProperties, this._RzWindowHost.ActiveLayerFile.LayerType);
            if (isShowSelection == true)
            {
                this.RemoveSelection();
            }

            foreach (RzLayerEffectPropertiesType group in groups)
            {
                foreach (RzKeyInfo keyinfo in group.KeyInfoItems)
                {

                    // Every key in a group must have been drawn by DrawKBKeys, which sets Host.
                    // Otherwise this cast or the Fill below throws.
                    RzShape shape = (RzShape)keyinfo.Host;
                    keyinfo.ActiveGroup = group;
                    // Groups that can preview a color tint the key. All others show the indicator
                    // instead, depending on showindicator.
                    IRzLayerColorPreviewable previewable = group as IRzLayerColorPreviewable;
                    if (previewable != null)
                    {
                        shape.Fill = RzUiHelper.ToSolidColorBrush(previewable.GetColorPreview(), 127);
                    }
                    else
                    {
                        shape.IsShowingIndicator = showindicator;
                    }
                    if (isShowSelection == true)
                    {
                        this._RzWindowHost.SelectionManager.AddSelectedKeyItem(shape, true);
                        shape.IsSelected = true;
                    }
                }
            }           
        }


        public void LoadGroupAssociations(List<RzLayerFile> layerfiles)
        {
            if (this._RzWindowHost == null || 
                this._RzWindowHost.TheManager == null || 
                this._RzWindowHost.TheManager.LayerManager == null ||
                this._RzWindowHost.TheManager.LayerManager.Items.Count == 0)
            {
                return;
            }

            foreach (RzLayerFile layerFile in layerfiles)
            {
                switch (layerFile.LayerType)
                {
                    case RzLayerTypes.Ripple:
                        {
                            RzLayerFileRipple layer = (RzLayerFileRipple)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectRippleProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Static:
                        {
                            RzLayerFileStatic layer = (RzLayerFileStatic)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectStaticProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Wave:
                        {
                            RzLayerFileWave layer = (RzLayerFileWave)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectWaveProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Breathing:
                        {
                            RzLayerFileBreathing layer = (RzLayerFileBreathing)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectBreathingProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Reactive:
                        {
                            RzLayerFileReactive layer = (RzLayerFileReactive)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectReactiveProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.SpectrumCycling:
                        {
                            RzLayerFileSpectrum layer = (RzLayerFileSpectrum)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectSpectrumProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Starlight:
                        {
                            RzLayerFileStarlight layer = (RzLayerFileStarlight)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectStarlightProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                    case RzLayerTypes.Fire:
                        {
                            RzLayerFileFire layer = (RzLayerFileFire)layerFile;
                            RzUiLayerManager.MatchKeysToGroup<RzLayerEffectFireProperties>(_AllKeyInfo.ToList(), layer.Groups);
                            break;
                        }
                }
            }
        }

        public void RemoveLayer(RzLayerFile layerfile)
        {
            layerfile.DisassociateGroups();
        }

        #region DetailPopup   
        /// <summary>
        /// Created on first use and anchored to KeyboardPanel.
        /// </summary>
        public AdvancedChromaConfigurator.UserControls.PopupControls.RzDetailIndicatorPopupControl DetailIndicatorPopup
        {
            get
            {
                if (_DetailIndicatorPopup == null)
                {
                    _DetailIndicatorPopup = new RzDetailIndicatorPopupControl();
                    _DetailIndicatorPopup.Referencecontrol = KeyboardPanel;
                }
                return _DetailIndicatorPopup;
            }
        }

        private AdvancedChromaConfigurator.UserControls.PopupControls.RzDetailIndicatorPopupControl _DetailIndicatorPopup;

        private RzShape currentPositionShape;
        public UserControl indicatorDetails
        {
            get
            {
                if (_indicatorDetails == null)
                {
                    _indicatorDetails = new RzDetailIndicator();                
                }
                return _indicatorDetails;
            }
        }
        
        private UserControl _indicatorDetails = null;
        /// <summary>
        /// Shows the popup for currentPositionShape, so that field must be set before this is
        /// called.
        /// </summary>
        public void ShowDetailIndicatorPopup(FrameworkElement referencecontrol, Point RefPoint)
        {
            if (this.RzWindowHost != null )
            {
                this.DetailIndicatorPopup.SetupDetailIndicator(this.currentPositionShape);
                this.RzWindowHost.ShowPopupControl(Popup.DetailIndicator, this.DetailIndicatorPopup);
            }
        }
        public void HideDetailIndicatorPopup()
        {            
            this.DetailIndicatorPopup.CleanupDetailIndicator();
            this.RzWindowHost.HidePopupControl(Popup.DetailIndicator, this.DetailIndicatorPopup);
        }
        /// <summary>
        /// The popup only opens when no mouse button is pressed, so dragging a rectangle across
        /// keys does not open it. Keys with no associated groups never show it.
        /// </summary>
        void uiShape_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released)
            {
                currentPositionShape = sender as RzShape;
                if (currentPositionShape != null && currentPositionShape.KeyInfo.AssociatedGroups.Count > 0)
                {
                    //
                    // only indicate that the mouse enter event happened on key if key is associated with a group.

                    Point putAt;
                    //
                    // The location of where popup should appear will be set here                
                    putAt = new Point(Canvas.GetLeft(currentPositionShape.IndicatorPoint), Canvas.GetTop(currentPositionShape.IndicatorPoint));
                    this.DetailIndicatorPopup.ReferencePoint = putAt;
                    this.ShowDetailIndicatorPopup(KeyboardPanel, putAt);
                }
            }
        }

        /// <summary>
        /// Hides the popup whatever the button state, but only for keys that have associated
        /// groups, which matches the rule for showing it.
        /// </summary>
        void uiShape_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            Boolean hasShowPopupContent = false;            
            currentPositionShape = sender as RzShape;
            if (currentPositionShape == null)
            {
                return;
            }
            if (currentPositionShape.KeyInfo.AssociatedGroups.Count > 0)
            {
                hasShowPopupContent = true;
            }                   
            if (hasShowPopupContent)
            {
                this.HideDetailIndicatorPopup();
            };
        }

        public void ClearDetailPopupIfShowing()
        {
            //
            // if the Detail Popup is Showing, then hide it.
            this.HideDetailIndicatorPopup();
        }
        #endregion

    }
}
