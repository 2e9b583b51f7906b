/*
 * Lets the user view and edit the shared AppValues settings in a WPF window. On load, the controls
 * are filled from AppValues, a trader combo box is seeded with the stored offer trader, and the
 * licence state is added to the title. The save button copies the controls back and calls
 * SaveProp. The trader combo writes its choice straight into TmpOfferTrader, so that value is not
 * copied by the save handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TelsaTo.Services.Settings;

namespace TelsaTo.Forms.Settings
{
    /// <summary>
    /// Interaction logic for GlobalSettings.xaml
    /// </summary>
    public partial class GlobalSettings : Window
    {
        /// <summary>
        /// Settings object supplied by the caller; every handler here reads from it or writes to
        /// it.
        /// </summary>
        private AppValues _appValues;
        public GlobalSettings(AppValues appValues)
        {
            InitializeComponent();
            _appValues=appValues;
        }

        /// <summary>
        /// The window closes only if every assignment and SaveProp run without an exception;
        /// otherwise the message is shown and the edits stay on screen.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                _appValues.SalesOrdersSeries = txtCrmSalesOrderSeries.Text;
                // A checked box stores "1", and an unchecked or indeterminate box stores "-1".
                _appValues.CrmEnabled = cboCrmEnabled.IsChecked==true?"1":"-1";
                _appValues.CrmCallsSeries = txtCrmCallsSeries.Text;
                _appValues.SalesDocList = txtSalesDocList.Text;
                _appValues.CrmTaskIncomingSeries = txtCrmTaskIncoming.Text;
                _appValues.CrmTaskOutgoingSeries = txtCrmTaskOutgoing.Text;
                _appValues.LicenceKey = txtLicenceKey.Text;
                _appValues.OfferSeries = txtOfferSeries.Text;
                
                _appValues.CrmCallCustomDefaultValues = txtCrmCallsCustom.Text;
                _appValues.tmpOfferPRSNField = txtTmpOfferPRSNfield.Text;
                _appValues.tmpOfferView = txtTmpOfferView.Text;

                // An indeterminate check box (IsChecked null) counts as true.
                _appValues.SetDefActorOnCall = chkBoxDefaultActor.IsChecked ?? true;

                _appValues.SaveProp();


                GetWindow(this).Close();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void S1globalSettings_Loaded(object sender, RoutedEventArgs e)
        {
            try {
 

                GetWindow(this).Title = "Pbx Tapier (c) TeldeLor Technologies File Version : "+_appValues.Version;
                // Any CrmEnabled value other than "-1", including null or empty, shows the box as
                // checked.
                cboCrmEnabled.IsChecked = _appValues.CrmEnabled == "-1" ? false : true;
                txtCrmSalesOrderSeries.Text = _appValues.SalesOrdersSeries;
                txtCrmCallsSeries.Text = _appValues.CrmCallsSeries;
                txtSalesDocList.Text = _appValues.SalesDocList;
                txtLicenceKey.Text = _appValues.LicenceKey;
                txtCrmTaskIncoming.Text = _appValues.CrmTaskIncomingSeries;
                txtCrmTaskOutgoing.Text = _appValues.CrmTaskOutgoingSeries;
                txtOfferSeries.Text = _appValues.OfferSeries;
                txtCrmCallsCustom.Text = _appValues.CrmCallCustomDefaultValues;
                txtTmpOfferPRSNfield.Text = _appValues.tmpOfferPRSNField;
                txtTmpOfferView.Text = _appValues.tmpOfferView;
                chkBoxDefaultActor.IsChecked = _appValues.SetDefActorOnCall;
                GetWindow(this).Topmost = true;
                // When a row is found, GetTraders selects index 0, which raises SelectionChanged
                // and writes that trader's id back into TmpOfferTrader.
                GetTraders();

                // Appends to the title set above; Trial and Ask also show the ValidUntil date, and
                // a licence type not listed adds nothing.
                switch (_appValues.LicenceStatus.LicenceType)
                {
                    case TelsaTo.Services.Licence.LicenceType.Trial:
                        var window1 = GetWindow(this);
                        window1.Title = (window1.Title + " ΔΟΚΙΜΑΣΤΙΚΗ ΠΕΡΙΟΔΟΣ ΜΕΧΡΙ " +
                            _appValues.LicenceStatus.ValidUntil.ToShortDateString());
                        break;
                    case TelsaTo.Services.Licence.LicenceType.Ask:
                        var window = GetWindow(this);
                        window.Title = (window.Title + " ΑΔΕΙΑ ΕΝΕΡΓΗ ΜΕΧΡΙ " + 
                            _appValues.LicenceStatus.ValidUntil.ToShortDateString());
                        break;

                    case TelsaTo.Services.Licence.LicenceType.Full:
                        GetWindow(this).Title += " ΠΛΗΡΗΣ ΕΚΔΟΣΗ ";
                        break;
                    case TelsaTo.Services.Licence.LicenceType.Error:
                        GetWindow(this).Title += " ΥΠΑΡΧΗ ΠΡΟΒΛΗΜΑ ΜΕ ΤΟ ΚΛΕΙΔΙ ΕΝΕΡΓΟΠΟΙΗΣΗΣ";
                        break;
                    case TelsaTo.Services.Licence.LicenceType.WrongSn:
                        GetWindow(this).Title += " ΥΠΑΡΧΗ ΠΡΟΒΛΗΜΑ ΜΕ ΤΟ ΚΛΕΙΔΙ ΕΝΕΡΓΟΠΟΙΗΣΗΣ & ΤΟ S/N";
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            
        }

        private void txtCrmSalesOrderSeries_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        /// <summary>
        /// Loads only the trader whose id is stored in TmpOfferTrader for the current company, so
        /// the combo opens on the saved choice; int.Parse throws if trdr is not numeric, and the
        /// load handler's catch reports it.
        /// </summary>
        private void GetTraders()
        {
            Lanrivo.XTable tbl;

            tbl = Startup.s1.XSupport.GetSQLDataSet(
                                    @"SELECT * FROM trdr where company=:1 and trdr=:2",
                                    Startup.s1.Company,_appValues.TmpOfferTrader);

            for (int i = 0; i < tbl.Count; i++)
            {
                ComboBoxTrader.Items.Add(new ComboboxItem()
                {
                    Text = tbl[i, "Name"].ToString(),
                    Value = int.Parse(tbl[i, "trdr"].ToString())
                });
            }

            ComboBoxTrader.SelectedIndex = 0;
        }

        /// <summary>
        /// Return either confirms or searches: with an item selected, its id is stored; with
        /// nothing selected, the typed text drives a search that refills the list.
        /// </summary>
        private void ComboBoxTrader_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (ComboBoxTrader.SelectedIndex > -1)
                {
                    _appValues.TmpOfferTrader = ((ComboboxItem)ComboBoxTrader.SelectedItem).Value.ToString();
                }
                else
                {
                    // SelectionChanged ignores the -1 index this produces, so the stored trader is
                    // kept until a match is picked.
                    ComboBoxTrader.Items.Clear();

                    // The text matches any part of the name or the afm exactly, among rows with
                    // isactive 1 and sodtype 13; typing "ab" sends "%ab%" and "ab".
                    Lanrivo.XTable tbl = Startup.s1.XSupport.GetSQLDataSet(
                        @"SELECT * FROM trdr where company=:1 and (name like :2 or afm=:3) and isactive=:4 and (sodtype=:5)",
                        Startup.s1.Company, "%" + ComboBoxTrader.Text + "%", ComboBoxTrader.Text, 1, 13);

                    for (int i = 0; i < tbl.Count; i++)
                    {
                        ComboBoxTrader.Items.Add(new ComboboxItem()
                        {
                            Text = tbl[i, "Name"].ToString(),
                            Value = int.Parse(tbl[i, "trdr"].ToString())
                        });
                    }

                    ComboBoxTrader.IsDropDownOpen = true;
                }



            }
        }

        /// <summary>
        /// Keeps TmpOfferTrader in step with the picked item and skips the -1 index seen after a
        /// clear.
        /// </summary>
        private void ComboBoxTrader_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ComboBoxTrader.SelectedIndex > -1)
                _appValues.TmpOfferTrader = ((ComboboxItem)ComboBoxTrader.SelectedItem).Value.ToString();
        }
    }



}
