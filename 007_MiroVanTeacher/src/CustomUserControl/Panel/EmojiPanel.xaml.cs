/*
 * Builds a grid of clickable emoji images from the base64 entries in EmojiHelper.EmojiDic and
 * reports the chosen key through OnEmojiSelected. The constructor lays the grid out once. Each
 * button keeps its dictionary key in its Name. The click handler reads that key back, hides
 * WrapperAllBorder and raises the event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MiroVan.CommonHelper;
using DockPanel = System.Windows.Controls.DockPanel;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;

namespace MiroVan.Teacher.CustomUserControl.Panel
{
    /// <summary>
    /// EmojiPanel.xaml 的交互逻辑
    /// </summary>
    public partial class EmojiPanel : UserControl
    {
        public EmojiPanel()
        {
            InitializeComponent();
            InitControl();
        }

        #region Event

        /// <summary>
        /// Carries the dictionary key of the clicked emoji, recovered from the button name.
        /// </summary>
        public event EventHandler<string> OnEmojiSelected; 

        #endregion
        #region Public Method

        /// <summary>
        /// Nothing is cleared first, so each further call appends another set of columns, rows and
        /// buttons to EmojiWrapperGrid. A null or empty dictionary builds nothing.
        /// </summary>
        public void InitControl()
        {
            if (EmojiHelper.EmojiDic != null && EmojiHelper.EmojiDic.Count > 0)
            {
                int emojiMargin = 4;
                // The column count is the width less 32, divided by one emoji plus its margin on
                // both sides, then truncated by the cast: for a width of 400 and an emoji width of
                // 24, (400 - 32) / (24 + 8) = 11.5 gives 11 columns.
                int columnNumber = (int)((GridWrapper.Width - 32) / ((EmojiHelper.EmojiWidth + emojiMargin * 2)));                
                
                CreateGridColumn(columnNumber);
                int currentColumn = 0;
                int currentRow = 0;

                // The first row is added up front; further rows are added only when the current
                // row fills.
                EmojiWrapperGrid.RowDefinitions.Add(new RowDefinition());
                foreach (KeyValuePair<string, string> kvp in EmojiHelper.EmojiDic)
                {
                    // Rows wrap after 12 buttons, so the 13th emoji goes to column 0 of row 1.
                    if (currentColumn >= 12)
                    {
                        EmojiWrapperGrid.RowDefinitions.Add(new RowDefinition());
                        currentRow++;
                        currentColumn = 0;
                    }

                    Image emojiImage = CreateImageFromBase64(kvp.Value);
                    // The button is not focusable, so clicking it does not move keyboard focus
                    // onto it.
                    System.Windows.Controls.Button emojiButton = new System.Windows.Controls.Button
                    {                        
                        Style = (Style) FindResource("NoBorderButtonStyle"),
                        Content = emojiImage,
                        Focusable = false,
                        Name = string.Format("key_{0}", kvp.Key)        // add perfix to avoid invalid character exception
                    };
                    emojiButton.Click += ButtonOnClick;

                    Grid.SetColumn(emojiButton, currentColumn);
                    Grid.SetRow(emojiButton,currentRow);

                    EmojiWrapperGrid.Children.Add(emojiButton);
                    currentColumn++;
                }
            }
        } 
        #endregion

        #region Private Method
        private void ButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            System.Windows.Controls.Button clickButton = sender as System.Windows.Controls.Button;
            if (clickButton != null)
            {
                if (WrapperAllBorder.Visibility == Visibility.Visible)
                {
                    WrapperAllBorder.Visibility = Visibility.Hidden;
                }

                // Split('_')[1] returns only the text between the "key_" prefix and any next
                // underscore, so a key containing '_' would be reported cut short.
                RaiseOnEmojiSelected(clickButton.Name.Split('_')[1]);

            }
        }

        private void CreateGridColumn(int columnNumber)
        {
            for (int i = 0; i < columnNumber; i++)
            {
                EmojiWrapperGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }
        }

        private Image CreateImageFromBase64(string base64Str)
        {
            // Convert.FromBase64String throws FormatException for a value that is not valid
            // base64, which would stop InitControl part-way through the dictionary.
            byte[] imgByts = Convert.FromBase64String(base64Str);
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.StreamSource = new System.IO.MemoryStream(imgByts);
            image.EndInit();

            // The image is sized to EmojiHelper's emoji dimensions rather than to the bitmap's own
            // pixel size.
            return new Image()
            {
                Source = image,
                Width = EmojiHelper.EmojiWidth,
                Height = EmojiHelper.EmojiHeight
            };
        }


        #endregion

        protected virtual void RaiseOnEmojiSelected(string key)
        {
            // With no subscriber the null-conditional call does nothing.
            OnEmojiSelected?.Invoke(this, key);
        }

       
    }
}
