/*
 * Drawing toolbar that tracks the selected screen tool and keeps a color and size setting per
 * tool, reporting changes through three events. Toolbar clicks are mapped by button name to a
 * ScreenBurshType and passed to RaiseOnBurshTypeChanged. That method shows or hides
 * ColorSizePanel, makes the type current and loads its stored size and brush into the panel. Color
 * and size edits from ColorSizePanel are written into the current type's ToolKit before the
 * matching event fires, so each tool keeps its own settings between switches. The constructor must
 * fill the dictionary before selecting the default Pen tool.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using MiroVan.CommonHelper;
using MiroVan.Teacher.CustomUserControl.window;
using MiroVan.ViewModel.NimLiveRoom;

namespace MiroVan.Teacher.Views.NimLiveRoom.PopupPanel
{
    public partial class LiveToolKit:UserControl
    {
        public event EventHandler<ColorSizeChangedArgs> OnBurshTypeChanged; 
        public event EventHandler<ColorSizeChangedArgs> OnBrushChanged;
        public event EventHandler<ColorSizeChangedArgs> OnSizeChanged;

        /// <summary>
        /// Set to Pen by SetInitToolKit; nothing else in this class changes it.
        /// </summary>
        public ScreenBurshType DefaultScreenBurshType { get; private set; }
        /// <summary>
        /// Key into _toolKits that color and size changes are written to. It is updated on every
        /// tool-type change, including action types such as Undo or Clear.
        /// </summary>
        private ScreenBurshType _currentScreenBrushType;

        /// <summary>
        /// Holds one ToolKit per ScreenBurshType. Every type that can be raised needs an entry,
        /// because the dictionary indexer throws KeyNotFoundException on a missing key.
        /// </summary>
        private readonly Dictionary<ScreenBurshType,ToolKit> _toolKits= new Dictionary<ScreenBurshType, ToolKit>(); 

        public LiveToolKit()
        {
            InitializeComponent();
            InitToolKit();
            // Must run after InitToolKit because it reads _toolKits[Pen]. The OnBurshTypeChanged
            // event it raises can have no outside subscribers yet, so it only sets up the panel
            // and the current type.
            SetInitToolKit();
            ColorSizeEventRegister();

            // For HourseCourse classes the courseware upload button is hidden.
            if (LiveGlobalInfoProvider.TakeClassType == TakeClassType.HourseCourse)
            {
                CourseWareUpload.Visibility = Visibility.Collapsed;
            }
        }

        private void SetInitToolKit()
        {
            DefaultScreenBurshType = ScreenBurshType.Pen;
            _currentScreenBrushType = ScreenBurshType.Pen;
            RaiseOnBurshTypeChanged(_currentScreenBrushType);
            SetToggleButtonChecked(Pen);
            var toolKit = _toolKits[_currentScreenBrushType];
            ColorSizePanel.SetInitSizeAndCorlor(_currentScreenBrushType,toolKit.Size,toolKit.Brush);
        }

        /// <summary>
        /// ArrowLine and TextArea are built with a constructor argument (3 and 12); the rest use
        /// the parameterless ToolKit constructor.
        /// </summary>
        private void InitToolKit()
        {
            _toolKits.Add(ScreenBurshType.Courseware,new ToolKit());
            _toolKits.Add(ScreenBurshType.Setting,new ToolKit());
            _toolKits.Add(ScreenBurshType.Clear,new ToolKit());
            _toolKits.Add(ScreenBurshType.Sign,new ToolKit());
            _toolKits.Add(ScreenBurshType.ImportFile,new ToolKit());
            _toolKits.Add(ScreenBurshType.SaveDeskTopPicture,new ToolKit());
            _toolKits.Add(ScreenBurshType.Undo,new ToolKit());
            _toolKits.Add(ScreenBurshType.Pointer,new ToolKit());
            _toolKits.Add(ScreenBurshType.Pen, new ToolKit());
            _toolKits.Add(ScreenBurshType.Rect, new ToolKit());
            _toolKits.Add(ScreenBurshType.ArrowLine, new ToolKit(3));
            _toolKits.Add(ScreenBurshType.Circle, new ToolKit());
            _toolKits.Add(ScreenBurshType.TextArea, new ToolKit(12));
        }

        private void ColorSizeEventRegister()
        {
            ColorSizePanel.OnColorChanged += ColorSizePanelOnOnColorChanged;
            ColorSizePanel.OnSizeChanged += ColorSizePanelOnOnSizeChanged;
        }

        private void ColorSizePanelOnOnSizeChanged(object sender, int i)
        {
            RaiseOnSizeChanged(i);
        }

        private void ColorSizePanelOnOnColorChanged(object sender, Brush brush)
        {
            RaiseOnBrushChanged(brush);
        }

        /// <summary>
        /// Cases match the x:Name of the XAML toggle buttons, so renaming a button there stops its
        /// event. A button with an unmatched name is still checked but raises nothing.
        /// </summary>
        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            if (button != null)
            {
                SetToggleButtonChecked(button);
                switch (button.Name)
                {
                    case "Pointer":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Pointer);
                        break;
                    case "Pen":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Pen);
                        break;
                    case "Rectangle":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Rect);
                        break;
                    case "Ellipse":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Circle);
                        break;
                    case "TextArea":
                        RaiseOnBurshTypeChanged(ScreenBurshType.TextArea);
                        break;
                    case "ArrowLine":
                        RaiseOnBurshTypeChanged(ScreenBurshType.ArrowLine);
                        break;
                    case "Undo":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Undo);
                        break;
                    case "ClearButton":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Clear);
                        break;
                    case "ScreenShotSave":
                        RaiseOnBurshTypeChanged(ScreenBurshType.SaveDeskTopPicture);
                        break;
                    case "ImportFileButton":
                        RaiseOnBurshTypeChanged(ScreenBurshType.ImportFile);
                        break;
                    case "SignButton":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Sign);
                        break;
                    case "Setting":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Setting);
                        break;
                    case "CourseWareUpload":
                        RaiseOnBurshTypeChanged(ScreenBurshType.Courseware);
                        break;
                }
            }
        }

        private void SetToggleButtonChecked(ToggleButton toggleButton)
        {
            AllToggleButtonSetToUnCheck();
            toggleButton.IsChecked = true;
        }

        /// <summary>
        /// Only the six drawing-tool buttons are cleared here; the other toggle buttons are not
        /// touched.
        /// </summary>
        private void AllToggleButtonSetToUnCheck()
        {
            Pointer.IsChecked = false;
            Pen.IsChecked = false;
            Rectangle.IsChecked = false;
            Ellipse.IsChecked = false;
            TextArea.IsChecked = false;
            ArrowLine.IsChecked = false;
        }

        protected virtual void RaiseOnBurshTypeChanged(ScreenBurshType e)
        {
            // The eight action types hide ColorSizePanel. Any other type, such as Pen, Rect,
            // Circle, TextArea or ArrowLine, shows it.
            switch (e)
            {
                case ScreenBurshType.Pointer:
                case ScreenBurshType.Undo:
                case ScreenBurshType.Clear:
                case ScreenBurshType.SaveDeskTopPicture:
                case ScreenBurshType.Setting:
                case ScreenBurshType.ImportFile:
                case ScreenBurshType.Courseware:
                case ScreenBurshType.Sign:
                    ColorSizePanel.Visibility = Visibility.Collapsed;
                    break;
                default:
                    ColorSizePanel.Visibility=Visibility.Visible;
                    break;
            }
            ColorSizeChangedArgs args = new ColorSizeChangedArgs()
            {
                ScreenBurshType = e,
                ToolKit = _toolKits[e]
            };
            // The current type changes before the panel is reloaded, so later color and size edits
            // land in this type's ToolKit. Example: pick Rect and set a size, switch to Pen, then
            // switch back; Rect's size is restored from its entry.
            _currentScreenBrushType = e;
            ColorSizePanel.SetInitSizeAndCorlor(args.ScreenBurshType,args.ToolKit.Size,args.ToolKit.Brush);
            OnBurshTypeChanged?.Invoke(this, args);
        }

        protected virtual void RaiseOnBrushChanged(Brush e)
        {
            // The brush is stored on the current tool's ToolKit before raising, so subscribers and
            // a later switch back both see the new value. The args carry that same ToolKit object.
            _toolKits[_currentScreenBrushType].Brush = e;
            ColorSizeChangedArgs arg = new ColorSizeChangedArgs()
            {
                ScreenBurshType = _currentScreenBrushType,
                ToolKit = _toolKits[_currentScreenBrushType]
            };
            OnBrushChanged?.Invoke(this, arg);
        }

        protected virtual void RaiseOnSizeChanged(int e)
        {
            // Same pattern as RaiseOnBrushChanged, applied to the size value coming from
            // ColorSizePanel.
            _toolKits[_currentScreenBrushType].Size = e;
            ColorSizeChangedArgs args = new ColorSizeChangedArgs()
            {
                ScreenBurshType = _currentScreenBrushType,
                ToolKit = _toolKits[_currentScreenBrushType]
            };
            OnSizeChanged?.Invoke(this, args);
        }
    }

    /// <summary>
    /// Event payload pairing a tool type with that type's live ToolKit entry from the dictionary.
    /// </summary>
    public class ColorSizeChangedArgs : EventArgs
    {
        public ScreenBurshType ScreenBurshType { get; set; }
        public ToolKit ToolKit { get; set; }
    }
}
