/*
 * A dialog that lists Active Directory user accounts of a chosen domain and hands the SID of the
 * picked account back to its caller. The constructor fills the domain combo box. The search button
 * or the Return key runs getlistUserDomains, which passes the selected domain to ListUsers.
 * ListUsers queries LDAP, maps each result to a UserDomainVM, sorts the list and pins the
 * previously selected SID first. OK or a double-click stores the row's SID in SelectedSID and sets
 * DialogResult to true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using EvroLor.Utils.Data.BL;
using QuavaTor.Core;
using QuavaTor.Services;
using UMLib;

namespace QuavaTor
{
	/// <summary>
	/// Interaction logic for WndBenutzerWaehlen.xaml
	/// </summary>
	public partial class WndBenutzerWaehlen : Window
	{
		/// <summary>
		/// Read by the caller after the dialog returns true. If it is set before a search, the
		/// account with this SID is marked TopItem and moved to the first row.
		/// </summary>
		public string SelectedSID
		{
			get { return m_SelectedSID; }
			set { m_SelectedSID = value; }
		}
		private MainWindow mainWindow;
		private string m_SelectedSID;
		/// <summary>
		/// The getter forwards to the main window. The setter shows or hides every
		/// ButtonLanguageEdit in the window's logical tree plus the four list elements.
		/// </summary>
		public Visibility IsLanguageEditMode
		{
			get
			{

				return mainWindow.IsLanguageEditMode;


			}
			set
			{
				foreach (ButtonLanguageEdit child in GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this))
				{
					child.Visibility = value;
				}
				ListName.Visibility = value;
				ListTyp.Visibility = value;
				ListBeschreibung.Visibility = value;
				ListSID.Visibility = value;
			}
		}
		/// <summary>
		/// Each search replaces this list rather than adding to it, which is why ItemsSource is
		/// reassigned afterwards.
		/// </summary>
		List<UserDomainVM> listUserDomains = new List<UserDomainVM>();
		List<ADDomainEntry> listDomains;
		public WndBenutzerWaehlen()
		{
			InitializeComponent();
			// The cast yields null unless the application's main window is a MainWindow, and
			// IsLanguageEditMode depends on it.
			mainWindow = Application.Current.MainWindow as MainWindow;
			using (new WaitCursor())
			{
				listDomains = ADTool.GetDomains();
				cboDomains.ItemsSource = listDomains;
				// The first domain is selected by default. It is overridden below when
				// ADTool.CurrentDomain names a domain.
				if (listDomains.Count > 0)
					cboDomains.SelectedIndex = 0;
				if (ADTool.CurrentDomain != null && ADTool.CurrentDomain.Domain != string.Empty)
				{
					for (int i = 0; i < listDomains.Count; i++)
					{
						if (listDomains[i].Domain == ADTool.CurrentDomain.Domain)
						{
							cboDomains.SelectedIndex = i;
							break;
						}
					}
					// After the index loop, the CurrentDomain object itself is appended and
					// selected. With [a.local, b.local] and current b.local, index 1 is selected
					// first, then the appended third item.
					listDomains.Add(ADTool.CurrentDomain);
					cboDomains.SelectedItem = ADTool.CurrentDomain;
				}
			}
			listView1.ItemsSource = listUserDomains;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Returns early in the designer, where mainWindow is not available.
			if (DesignerProperties.GetIsInDesignMode(this))
				return;
			IsLanguageEditMode = mainWindow.IsLanguageEditMode;

			WpfScreen.SettingToSmallScreen(this);
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{

		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			// With no row selected, nothing happens and the dialog stays open.
			UserDomainVM valueItem = (UserDomainVM)listView1.SelectedItem;
			if (valueItem == null)
				return;
			SelectedSID = valueItem.SID;
			DialogResult = true;
		}

		private void btnNoSelection_Click(object sender, RoutedEventArgs e)
		{

		}

		private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
		{
			// Opens the language editor for the text key held in the button's Tag only while
			// UserSettings.onloneEditLanguagWnd is 0. Otherwise it shows an information message.
			if (UserSettings.onloneEditLanguagWnd == 0)
			{
				BearbeitenSprache wnd = new BearbeitenSprache((string)(sender as ButtonLanguageEdit).Tag);
				wnd.ShowDialog();
			}
			else
			{
				MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"),
					SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		private void btnSearch_Click(object sender, RoutedEventArgs e)
		{

		}

		private void cboDomains_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			using (new WaitCursor())
			{
			}
		}
		private bool ListUsers()
		{
			return false;
		}
		List<UserDomainVM> getlistUserDomains()
		{
			List<UserDomainVM> getlistUserDomains;
			// Any text in the search box switches to a filtered search. If no domain is selected,
			// ListUsers returns null.
			if (txtSearchUser.Text != string.Empty)
				getlistUserDomains = ListUsers((ADDomainEntry)cboDomains.SelectedItem, true);
			else
				getlistUserDomains = ListUsers((ADDomainEntry)cboDomains.SelectedItem, false);
			return getlistUserDomains;
		}
		private void btnSearchUser_Click(object sender, RoutedEventArgs e)
		{
			listUserDomains = getlistUserDomains();
			// Setting ItemsSource to null first forces the ListView to rebind, because a List
			// raises no change notifications.
			listView1.ItemsSource = null;
			listView1.ItemsSource = listUserDomains;
			// OK stays disabled until a row is selected again, which listView1_SelectionChanged
			// handles.
			btnOK.IsEnabled = false;


		}

		private static string EscapeLdapFilterValue(string value)
		{
			if (string.IsNullOrEmpty(value))
				return value;
			// The backslash is replaced first so that the backslashes added by later replacements
			// are not escaped again. The asterisk is not escaped, so wildcards typed by the user
			// keep working. Example: "a(b" becomes "a\28b".
			return value.Replace("\\", "\\5c").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
		}

		List<UserDomainVM> ListUsers(UMLib.ADDomainEntry DomainName, bool SearchUser = false)
		{
			if (DomainName == null)
				return null;
			List<UserDomainVM> ListDirectoryEntry = new List<UserDomainVM>();
			SearchResultCollection collection = null;
			string connectString = string.Empty;
			DirectoryEntry entry;
			string search = txtSearchUser.Text;

			// Turns the dotted domain name into a distinguished name. For example,
			// "corp.example.com" gives "DC=corp,DC=example,DC=com".
			string[] strDomains = DomainName.Domain.Split(new char[] { '.' });

			for (int i = 0; i <= strDomains.GetUpperBound(0); i++)
			{
				connectString += "DC=" + strDomains[i];
				if (i != strDomains.GetUpperBound(0))
					connectString += ",";
			}
			try
			{

				// Without a stored user name, the bind uses the current Windows credentials.
				// Otherwise it uses the entry's server, user name and password with secure
				// authentication.
				if (DomainName.UserName == null)
					entry = new DirectoryEntry("LDAP://" + connectString);
				else
					entry = new DirectoryEntry(string.Format("LDAP://{0}", DomainName.ServerName + "/") + connectString,
									DomainName.UserName,
									DomainName.Password, System.DirectoryServices.AuthenticationTypes.Secure);


				DirectorySearcher searcher = new DirectorySearcher("(&(objectCategory=Person)(objectClass=user))");
				searcher.SearchRoot = entry;
				searcher.SearchScope = System.DirectoryServices.SearchScope.Subtree;
				// A non-zero page size makes FindAll page through results, so results beyond a
				// single server response are also returned.
				searcher.PageSize = 1000;
				searcher.PropertiesToLoad.Add("Name");
				searcher.PropertiesToLoad.Add("samaccountname");
				searcher.PropertiesToLoad.Add("description");
				searcher.PropertiesToLoad.Add("objectSid");
				searcher.PropertiesToLoad.Add("useraccountcontrol");
				searcher.PropertiesToLoad.Add("Mail");
				if (SearchUser)
				{
					search = EscapeLdapFilterValue(search);
					// Example: "mei" becomes "*mei*". This is matched against surname, given name
					// and account name. Text that already contains an asterisk is used as typed.
					if (!search.Contains("*"))
						search = "*" + search + "*";
					// Setting Filter replaces the filter given to the constructor, so the person/user constraint is repeated here.
					searcher.Filter = string.Format("(&(objectCategory=Person)(objectClass=user)(|(sn={0})(givenName={1})(samaccountname={2})))", search, search, search);
				}
				collection = searcher.FindAll();
				if (collection != null)
				{
					foreach (SearchResult result in collection)
					{

						UserDomainVM AddEntry = new UserDomainVM();

						if (result != null)
						{
							ResultPropertyValueCollection prop = result.Properties["Name"];
							if (prop.Count > 0)
								AddEntry.Name = prop[0].ToString();
							else
								AddEntry.Name = "{Unknown}";
							AddEntry.DomainImage = ImageNames.DomainImageUser;
							AddEntry.Typ = SuiteI18N.Res("DialogWndBenutzerListItemTyp");
							prop = result.Properties["useraccountcontrol"];
							// Accounts that ADTool.IsAccountActive reports as inactive get the
							// disabled-user image.
							if (prop.Count > 0 && !ADTool.IsAccountActive((int)prop[0]))
								AddEntry.DomainImage = ImageNames.DomainImageUserDisabled;
							prop = result.Properties["description"];
							if (prop.Count > 0)
								AddEntry.Beschreibung = prop[0].ToString();
							else
								AddEntry.Beschreibung = string.Empty;
							if (result.Properties["objectSid"].Count > 0 && result.Properties["objectSid"][0] != null)
							{
								// Converts the binary objectSid to its string form, which is both
								// stored and compared with m_SelectedSID.
								SecurityIdentifier sid = new SecurityIdentifier((byte[])result.Properties["objectSid"][0], 0);
								if (sid.ToString() == m_SelectedSID)
									AddEntry.TopItem = true;
								AddEntry.SID = sid.ToString();
							}
							else
								AddEntry.SID = string.Empty;
						}

						ListDirectoryEntry.Add(AddEntry);
					}
				}
			}
			catch (Exception ex)
			{

				// Errors are logged and not rethrown, so the entries collected before the failure
				// are still sorted and returned.
				AppLogManager.Error(ex, EvroLor.Utils.LogAppModul.GUIZeitmanagement);
			}
			#region sort
			IComparer<UserDomainVM> comparer = new UserDomainSorting();
			ListDirectoryEntry.Sort(comparer);
			#endregion
			#region TopItem


			UserDomainVM topItem = null;
			bool isTopItem = false;
			// Only the first TopItem is moved. The break also leaves the foreach before the Remove
			// can invalidate its enumerator.
			foreach (UserDomainVM item in ListDirectoryEntry)
			{
				if (item.TopItem)
				{
					topItem = item;
					ListDirectoryEntry.Remove(item);
					isTopItem = true;
					break;
				}
			}
			if (isTopItem)
				ListDirectoryEntry.Insert(0, topItem);
			#endregion
			return ListDirectoryEntry;
		}

		private void Button1_Click(object sender, RoutedEventArgs e)
		{
			// With no domain selected, the editor starts from an empty ADDomainEntry.
			ADDomainEntry domainItem;
			if (cboDomains.SelectedItem == null)
				domainItem = new ADDomainEntry();
			else
				domainItem = (ADDomainEntry)cboDomains.SelectedItem;
			WndDomainBearbeiten wnd = new WndDomainBearbeiten(domainItem);
			wnd.Owner = Window.GetWindow(this);
			wnd.ShowDialog();
			// On confirmation, the edited entry becomes ADTool.CurrentDomain and is selected in
			// the combo box.
			if (wnd.isResultOk)
			{
				UMLib.ADTool.CurrentDomain = wnd.Result;
				cboDomains.SelectedItem = wnd.Result;
			}
		}

		private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Behaves the same as the OK button.
			UserDomainVM valueItem = (UserDomainVM)listView1.SelectedItem;
			if (valueItem == null)
				return;
			SelectedSID = valueItem.SID;
			DialogResult = true;
		}

		private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			btnOK.IsEnabled = true;
		}

		private void txtSearchUser_KeyDown(object sender, KeyEventArgs e)
		{
			// Return runs the same search as the search button.
			if (e.Key == Key.Return)
			{
				listUserDomains = getlistUserDomains();
				listView1.ItemsSource = null;
				listView1.ItemsSource = listUserDomains;
				btnOK.IsEnabled = false;
			}
		}
	}
}
