/*
 * Shows a user's custom data fields and internal and external attributes as a tab in the open
 * WndMitarbeiter window. On Loaded, the property definitions and their values are fetched once
 * into propertyList. UserPropertyLoad then builds one row per property in stackProperty, picking
 * an editor by data type and binding it two-way to the Property object, so edits are stored there.
 * DatenLoaded sets the combo box selections in both attribute list views from the values held in
 * SpeichernMitarbeiter. On its first run, DatenLoaded also fetches both attribute lists through
 * SetAttributeLists and binds them. The column-size handlers keep the editors in those list views
 * as wide as the resized column minus 20.
 */
using Evrolor.Common;
using Evrolor.WPF.Controls;
using EvroLor.Utils;
using EvroLor.Utils.Property;
using QuavaTor.Businnes;
using QuavaTor.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabBenutzerDatenfelder.xaml
    /// </summary>
    public partial class TabBenutzerDatenfelder : UserControl
    {
        /// <summary>
        /// Used here only for the connection and login check made when the tab's visibility
        /// changes.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// The owning employee window, whose SpeichernMitarbeiter holds the user ID and both
        /// attribute lists.
        /// </summary>
        private WndMitarbeiter mitarbeiterWindow;

        /// <summary>
        /// Set at the end of the first DatenLoaded; after that, DatenLoaded only redoes the combo
        /// box selection and returns.
        /// </summary>
        public bool loaded = false;

        /// <summary>
        /// True once both attribute lists on the window have been fetched, so DatenLoaded does not
        /// fetch them again.
        /// </summary>
        public bool isSetAttributeLists = false;

        /// <summary>
        /// The editors built by UserPropertyLoad are bound straight to these objects, so this list
        /// holds the user's edits.
        /// </summary>
        public List<Property> propertyList;

        public bool isChangedPropertys = false;

        public TabBenutzerDatenfelder()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;

            foreach (WndMitarbeiter wMitarbeiter in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                this.mitarbeiterWindow = wMitarbeiter;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            // Without a connection the login check is skipped. Otherwise mainWindow.IsLoggedIn is
            // called on every visibility change, both when the tab is shown and when it is hidden.
            if (!mainWindow.connected)
            {
                return;
            }

            mainWindow.IsLoggedIn();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the first Loaded fetches propertyList and builds the property rows; a later one
            // (the tab shown again) keeps the rows and the edits held in their bound objects, as
            // DatenLoaded keeps the attribute lists after the first time. propertyList has to be
            // set before UserPropertyLoad iterates it.
            bool firstLoad = propertyList == null;
            if (firstLoad)
                propertyList = QuavaTor.Businnes.Facade.Instance.GetPropertysWithValue(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, PropertyAppType.Mitarbeiter);

            DatenLoaded();

            if (firstLoad)
                UserPropertyLoad();
        }

        public void UserPropertyLoad()
        {
            // Clearing first means a repeated call rebuilds the rows instead of appending a second
            // set.
            stackProperty.Children.Clear();

            // bei neuem anlegen kann mitarbeiterOne null sein
            if (mitarbeiterWindow.mitarbeiterOne == null || mitarbeiterWindow.mitarbeiterOne.ListProperty == null)
            {
                return;
            }

            // Each row holds a label 160 wide with the property name, followed by an editor chosen
            // by DataType. A data type not handled by the switch gets the label only.
            foreach (Property p in propertyList)
            {
                StackPanel singleLine = new StackPanel();
                singleLine.Orientation = Orientation.Horizontal;
                singleLine.Height = 26;
                singleLine.Margin = new Thickness(10, 0, 0, 0);

                // TEXTBLOCK

                TextBlock txt = new TextBlock();
                txt.Style = FindResource("styleTextBlock_No1") as Style; ;
                txt.Text = p.Name;
                txt.Width = 160;
                txt.VerticalAlignment = VerticalAlignment.Center;
                txt.HorizontalAlignment = HorizontalAlignment.Left;
                
                singleLine.Children.Add(txt);

                // CONTROL

                switch (p.DataType)
                {
                    case PropertyDataType.Boolean:
                        {
                            YesNoControl control = new YesNoControl();
                            control.Height = 22;
                            control.Width = 100;
                            control.VerticalAlignment = VerticalAlignment.Center;
                            control.Margin = new Thickness(15, 0, 0, 0);
                            // Each hex string is turned into a byte list that is read as alpha,
                            // red, green, blue, in that order, by Color.FromArgb.
                            List<byte> ARGB = ColorUtil.ConvertStringToARGB("#A5FB93");
                            control.ColorLeftCenter = Color.FromArgb(ARGB[0], ARGB[1], ARGB[2], ARGB[3]);
                            ARGB = ColorUtil.ConvertStringToARGB("#20A005");
                            control.ColorLeftTopAndBooton = Color.FromArgb(ARGB[0], ARGB[1], ARGB[2], ARGB[3]);
                            ARGB = ColorUtil.ConvertStringToARGB("#FFCC6D");
                            control.ColorRightCenter = Color.FromArgb(ARGB[0], ARGB[1], ARGB[2], ARGB[3]);
                            ARGB = ColorUtil.ConvertStringToARGB("#FFA500");
                            control.ColorRightTopAndBooton = Color.FromArgb(ARGB[0], ARGB[1], ARGB[2], ARGB[3]);
                            control.LeftText = Evrolor.Suite.Core.Services.SuiteI18N.Res("YesNoControlJa", null); ;
                            control.RightText = Evrolor.Suite.Core.Services.SuiteI18N.Res("YesNoControlNein", null); ;

                            // TwoWay writes the toggled value back into p.BoolValue.
                            Binding binding = new Binding();
                            binding.Source = p;
                            binding.Path = new PropertyPath("BoolValue");
                            binding.Mode = BindingMode.TwoWay;
                            BindingOperations.SetBinding(control, YesNoControl.ValueProperty, binding);

                            singleLine.Children.Add(control);
                            break;
                        }
                    case PropertyDataType.Number:
                        {
                            NumericUpDownControl control = new NumericUpDownControl();
                            // The number editor shows two decimals and steps by 1, and its limits
                            // are set before the binding puts NumValue into it.
                            control.NumOfDecimals = 2;
                            control.Increment = 1f;
                            control.SetLimitsToMax();
                            control.Height = 22;
                            control.Width = 100;
                            control.VerticalAlignment = VerticalAlignment.Center;
                            control.Margin = new Thickness(15, 0, 0, 0);

                            Binding binding = new Binding();
                            binding.Source = p;
                            binding.Path = new PropertyPath("NumValue");
                            binding.Mode = BindingMode.TwoWay;
                            BindingOperations.SetBinding(control, NumericUpDownControl.ValueProperty, binding);

                            singleLine.Children.Add(control);
                            break;
                        }
                    case PropertyDataType.Text:
                        {
                            TextBox control = new TextBox();
                            control.Style = FindResource("styleTextBox_No1") as Style;
                            // The empty text is replaced by p.TextValue as soon as the binding
                            // below is set.
                            control.Text = string.Empty;
                            control.VerticalAlignment = VerticalAlignment.Center;
                            control.Margin = new Thickness(15, 0, 0, 0);
                            control.Width = 250;
                            control.Height = 22;

                            Binding binding = new Binding();
                            binding.Source = p;
                            binding.Path = new PropertyPath("TextValue");
                            binding.Mode = BindingMode.TwoWay;
                            BindingOperations.SetBinding(control, TextBox.TextProperty, binding);

                            singleLine.Children.Add(control);
                            break;
                        }
                    case PropertyDataType.List:
                        {
                            ComboBox control = new ComboBox();
                            control.Style = FindResource("styleComboBox_No1") as Style;
                            control.Height = 22;
                            control.Width = 250;
                            control.VerticalAlignment = VerticalAlignment.Center;
                            control.Margin = new Thickness(15, 0, 0, 0);
                            // Items are shown by their predefindedValue member. The items come
                            // from p.ListPredefinedValue itself, with no path, and the chosen item
                            // is written back to SelectedPredefinedValue.
                            control.DisplayMemberPath = "predefindedValue";

                            control.SetBinding(ComboBox.ItemsSourceProperty, new Binding() { Source = p.ListPredefinedValue });
                            control.SetBinding(ComboBox.SelectedItemProperty, new Binding() { Source = p, Path = new PropertyPath("SelectedPredefinedValue"), Mode = BindingMode.TwoWay });

                            singleLine.Children.Add(control);
                            break;
                        }
                }
             
                this.stackProperty.Children.Add(singleLine);
            }
        }

        public void DatenLoaded()
        {
            #region Internal

            // Searches the internal list view's visual tree for combo boxes. On the first call
            // ItemsSource is only assigned further down, so combo boxes for the bound rows are not
            // there yet.
            var comboBoxesInternal = GUIServices.FindVisualChildren<ComboBox>(lstvInternalUserAttributes);

            foreach (var comboBox in comboBoxesInternal)
            {
                foreach (UserAttributeVM user in this.mitarbeiterWindow.SpeichernMitarbeiter.InternalUserAttributeList)
                {
                    // Each combo box's Tag holds the attribute ID as text; a null Tag or
                    // non-numeric text throws here. The predefined entry whose Value equals the
                    // attribute's Value is selected, and if several entries are equal, the last
                    // one wins.
                    if (user.ID == int.Parse(comboBox.Tag.ToString()))
                    {
                        foreach (UserAttributePredefinedValueVM uAPV in comboBox.Items)
                        {
                            if (uAPV.Value == user.Value)
                            {
                                comboBox.SelectedItem = uAPV;
                            }
                        }
                    }
                }
            }

            #endregion

            #region External

            // Same matching as the internal block, for the external attributes and their list
            // view.
            var comboBoxesExternal = GUIServices.FindVisualChildren<ComboBox>(lstvExternalUserAttributes);

            foreach (var comboBox in comboBoxesExternal)
            {
                foreach (UserAttributeVM user in this.mitarbeiterWindow.SpeichernMitarbeiter.ExternalUserAttributeList)
                {
                    if (user.ID == int.Parse(comboBox.Tag.ToString()))
                    {
                        foreach (UserAttributePredefinedValueVM uAPV in comboBox.Items)
                        {
                            if (uAPV.Value == user.Value)
                            {
                                comboBox.SelectedItem = uAPV;
                            }
                        }
                    }
                }
            }
            #endregion

            // Everything below this point runs only once: the lists are fetched if needed, then
            // bound.
            if (loaded == true)
            {
                return;
            }

            if (isSetAttributeLists == false)
            {
                SetAttributeLists();
            }

            // Nulling both sources first makes the list views drop their old items before the
            // lists are assigned.
            lstvInternalUserAttributes.ItemsSource = null;
            lstvExternalUserAttributes.ItemsSource = null;

            lstvInternalUserAttributes.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.InternalUserAttributeList;
            lstvExternalUserAttributes.ItemsSource = mitarbeiterWindow.SpeichernMitarbeiter.ExternalUserAttributeList;

            loaded = true;
        }

        public void SetAttributeLists()
        {
            // The two calls differ only in the second argument. Going by where the results are
            // stored, true fetches the internal attributes and false the external ones.
            mitarbeiterWindow.SpeichernMitarbeiter.InternalUserAttributeList = Businnes.Facade.Instance.GetUserAttributes(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, true, false, false);
            mitarbeiterWindow.SpeichernMitarbeiter.ExternalUserAttributeList = Businnes.Facade.Instance.GetUserAttributes(mitarbeiterWindow.SpeichernMitarbeiter.AbsUser.ID, false, false, false);
           
            isSetAttributeLists = true;
        }

        /// <summary>
        /// Sets every text box and combo box in the internal list view to the header's actual width
        /// minus 20. For example, a column 220 wide gives editors 200 wide. This touches all such
        /// controls in the list view, not only those in the resized column. The sender has to be a
        /// GridViewColumnHeader for the cast to succeed.
        /// </summary>
        private void columnInternalNo2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridViewColumnHeader column = (GridViewColumnHeader)sender;
            var textboxes = GUIServices.FindVisualChildren<TextBox>(lstvInternalUserAttributes);
            foreach (var textbox in textboxes)
            {
                textbox.Width = column.ActualWidth - 20;
            }

            var combobxes = GUIServices.FindVisualChildren<ComboBox>(lstvInternalUserAttributes);
            foreach (var combobox in combobxes)
            {
                combobox.Width = column.ActualWidth - 20;
            }
        }

        /// <summary>
        /// Same resizing as the internal handler, applied to the external list view.
        /// </summary>
        private void columnExternalNo2_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            GridViewColumnHeader column = (GridViewColumnHeader)sender;
            var textboxes = GUIServices.FindVisualChildren<TextBox>(lstvExternalUserAttributes);
            foreach (var textbox in textboxes)
            {
                textbox.Width = column.ActualWidth - 20;
            }

            var combobxes = GUIServices.FindVisualChildren<ComboBox>(lstvExternalUserAttributes);
            foreach (var combobox in combobxes)
            {
                combobox.Width = column.ActualWidth - 20;
            }
        }
    }
}
