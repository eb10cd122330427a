/*
 * Shows a modal dialog that fetches a resource-pack listing as JSON from a URL, lets the user pick
 * one of the Minecraft clients found on disk, then lists the packs and queues the chosen one for
 * download. The static thisFrm allows only one open dialog: Load opens a window only while it is
 * null, and Closed clears it. Loaded starts InitThread on a background task, which posts every UI
 * change back to the UI thread. OK stores the chosen client in the static m_select_client before
 * InitPackList runs, because GetClientSetup reads it to mark packs already installed. Setup then
 * hands a download item to the shared queue and closes.
 */
using RalnoRio.MinecraftBase;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Base;

namespace RalnoRio.Win
{
	public partial class WinSelectClient : MahApps.Metro.Controls.MetroWindow
	{
		/// <summary>
		/// Load resets this to null and the OK handler sets it. The Setup handler skips queuing
		/// while it is null.
		/// </summary>
		public static SELECT_CLIENT_ITEM m_select_client = new SELECT_CLIENT_ITEM();

		public static WinSelectClient thisFrm;

		public static CancellationTokenSource m_cancel_token_source = new CancellationTokenSource();

		public string m_url;

		public JObject m_respack_json;

		public JObject m_respack_data;

		public JArray m_respack_list = new JArray();

		public ArrayList m_pack_list_show;

		private object[] m_pack_list_obj;

		/// <summary>
		/// The constructor registers the instance in thisFrm at once, so a second Load call while
		/// this dialog exists does nothing.
		/// </summary>
		public WinSelectClient(string _url)
		{
			thisFrm = this;
			m_url = _url;
			InitializeComponent();
		}

		/// <summary>
		/// ShowDialog blocks the caller until the window closes.
		/// </summary>
		public static void Load(string _url)
		{
			if (thisFrm == null)
			{
				m_select_client = null;
				new WinSelectClient(_url)
				{
					Owner = global::Base.MainWindow.thisFrm,
					WindowStartupLocation = WindowStartupLocation.CenterOwner
				}.ShowDialog();
			}
		}

		private void wSelectClient_Closing(object sender, CancelEventArgs e)
		{
		}

		private void wSelectClient_Closed(object sender, System.EventArgs e)
		{
			thisFrm = null;
		}

		private void wSelectClient_Loaded(object sender, RoutedEventArgs e)
		{
			// The fetch runs off the UI thread so the window stays responsive during the network
			// call.
			Task task = new Task(InitThread);
			task.Start();
		}

		private void InitThread()
		{
			UIThread.MainUIThread.RunOnUIThread(delegate
			{
				gridLoading.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			});
			JObject resourceJsonData = MCDownloadWeb.GetResourceJsonData(m_url);
			if (resourceJsonData != null)
			{
				// A non-zero "code" shows the same error view as a null response.
				if (resourceJsonData["code"].ToObject<int>() != 0)
				{
					UIThread.MainUIThread.RunOnUIThread(delegate
					{
						gridMain.Visibility = Visibility.Hidden;
						gridLoading.Visibility = Visibility.Hidden;
						gridLoadingError.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
					});
					return;
				}
				m_respack_json = resourceJsonData;
				// If "result" or its "res" array is missing, m_respack_list stays the empty list.
				if (m_respack_json.Property("result") != null && m_respack_json["result"].Type == JTokenType.Object)
				{
					JObject result = (JObject)m_respack_json["result"];
					m_respack_data = result;
					if (result.Property("res") != null && result["res"].Type == JTokenType.Array)
					{
						m_respack_list = (JArray)result["res"];
					}
				}
				// InitClientList adds to a list box, so it must run on the UI thread.
				UIThread.MainUIThread.RunOnUIThread(delegate
				{
					InitClientList();
					gridLoading.Visibility = Visibility.Hidden;
				});
			}
			else
			{
				UIThread.MainUIThread.RunOnUIThread(delegate
				{
					gridMain.Visibility = Visibility.Hidden;
					gridLoading.Visibility = Visibility.Hidden;
					gridLoadingError.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
				});
			}
		}

		/// <summary>
		/// Joins the "n" names of packs whose url file name exists in this client's resourcepacks
		/// folder, each followed by a separator. With packs A and B where only B's file exists, the
		/// result is "B" plus the separator. An item that throws, for example one with no "url", is
		/// skipped.
		/// </summary>
		private string GetClientSetupName(MCGAMECLIENT _game)
		{
			string setup_names = "";
			foreach (JObject item in m_respack_list)
			{
				try
				{
					string fileName = Path.GetFileName(item["url"].ToString());
					if (File.Exists(_game.MinecraftRunPath + "/resourcepacks/" + fileName))
					{
						setup_names = setup_names + item["n"].ToString() + "¡¢";
					}
				}
				catch (System.Exception)
				{
				}
			}
			return setup_names;
		}

		private void InitClientList()
		{
			// The file name of the listing URL's path is checked against each client's
			// resourcepacks folder.
			string fileName = Path.GetFileName(new Uri(m_url).LocalPath);
			MCGAMECLIENT[] allMinecraft = global::Base.SearchGame.GetAllMinecraft();
			foreach (MCGAMECLIENT item in allMinecraft)
			{
				if (!File.Exists(item.MinecraftRunPath + "/resourcepacks/" + fileName))
				{
					listBoxSelectClient.Items.Add(new SELECT_CLIENT_ITEM
					{
						game = item,
						setup_show_name = GetClientSetupName(item)
					});
					continue;
				}
				item.MinecraftName = item.MinecraftName;
				listBoxSelectClient.Items.Add(new SELECT_CLIENT_ITEM
				{
					game = item,
					setup_show_name = GetClientSetupName(item)
				});
			}
			// With a single client it is selected automatically, which enables OK through
			// SelectionChanged.
			if (listBoxSelectClient.Items.Count == 1)
			{
				listBoxSelectClient.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Returns a non-empty marker when the pack's file already exists for the selected client.
		/// listBoxResPack_SelectionChanged disables Setup for such packs.
		/// </summary>
		private string GetClientSetup(JObject _json)
		{
			string fileName = Path.GetFileName(_json["url"].ToString());
			if (File.Exists(m_select_client.game.MinecraftRunPath + "/resourcepacks/" + fileName))
			{
				return "¢";
			}
			return "";
		}

		private void InitPackList()
		{
			m_pack_list_show = new ArrayList();
			foreach (JObject respack_item in m_respack_list)
			{
				// The dynamic copy lets bindings and handlers read url, n, key and showname by
				// name.
				dynamic show_item = JsonConvert.DeserializeObject<DynObject>(respack_item.ToString());
				// With n = "A" and m = "B", key becomes "tAsBo".
				show_item.key = "t" + global::Base.EasyJson.GetString(respack_item, "n") + "s" + global::Base.EasyJson.GetString(respack_item, "m") + "o";
				show_item.showname = GetClientSetup(respack_item);
				global::Base.EasyJson.GetString(respack_item, "f");
				m_pack_list_show.Add(show_item);
			}
			m_pack_list_obj = m_pack_list_show.ToArray();
			listBoxResPack.ItemsSource = m_pack_list_obj;
			// Selecting the first pack fires SelectionChanged, which sets the Setup button's
			// state.
			listBoxResPack.SelectedIndex = 0;
		}

		public static void WinClose()
		{
			if (thisFrm != null)
			{
				// Invoke goes through the dispatcher, so WinClose can be called from any thread.
				thisFrm.Dispatcher.Invoke(DispatcherPriority.Normal, new System.Windows.Forms.MethodInvoker(delegate
				{
					thisFrm.Close();
				}));
			}
		}

		private void xButtonOK_Click(object sender, RoutedEventArgs e)
		{
			// OK is enabled only while a client is selected, so the cast gets a selected item.
			m_select_client = (SELECT_CLIENT_ITEM)listBoxSelectClient.SelectedItem;
			gridPixel.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			gridPixel.Visibility = Visibility.Visible;
			gridMain.Visibility = Visibility.Hidden;
			textBlock.Text = "ÏÂÔØ - (" + m_select_client.game.MinecraftName + ")";
			Title = "ÎÒµÄ·ü¾©³¡¾°";
			InitPackList();
		}

		private void listBoxSelectClient_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			xButtonOK.IsEnabled = (listBoxSelectClient.SelectedIndex != -1);
		}

		/// <summary>
		/// Goes back to the client list. The next OK rebuilds the pack list for whichever client is
		/// then chosen.
		/// </summary>
		private void xButtonOKToLast_Click(object sender, RoutedEventArgs e)
		{
			gridMain.Visibility = Visibility.Visible;
			gridPixel.Visibility = Visibility.Hidden;
			Title = "Ñ¡ÔñÓÎÏ·°æ±¾";
		}

		private void xButtonOKSetup_Click(object sender, RoutedEventArgs e)
		{
			dynamic selectedItem = listBoxResPack.SelectedItem;
			bool use_res_pack = checkBoxUseResPack.IsChecked.Value;
			if (m_select_client != null)
			{
				UIThread.MAIN_DOWNLOAD_ITEM item = new UIThread.MAIN_DOWNLOAD_ITEM
				{
					game = m_select_client.game,
					type = UIThread.DownloadType.Resource,
					url = (string)selectedItem.url,
					use = use_res_pack,
					showName = (string)(m_respack_data["downurl"].ToString() + "¡¢" + selectedItem.n)
				};
				UIThread.MainUIDownload.AddDownloadItem(item);
			}
			Close();
		}

		private void listBoxResPack_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (listBoxResPack.SelectedIndex != -1)
			{
				dynamic selectedItem = listBoxResPack.SelectedItem;
				// An empty showname means the pack is not yet in the client's folder, so it can be
				// installed.
				if (selectedItem.showname == "")
				{
					xButtonOKSetup.IsEnabled = true;
				}
				else
				{
					xButtonOKSetup.IsEnabled = false;
				}
			}
			else
			{
				xButtonOKSetup.IsEnabled = false;
			}
		}

		/// <summary>
		/// Each radio button in the item template selects the pack bound as its DataContext.
		/// </summary>
		private void r1_Checked(object sender, RoutedEventArgs e)
		{
			RadioButton radioButton = (RadioButton)sender;
			listBoxResPack.SelectedItem = radioButton.DataContext;
		}

		private void btnLinkButton_Click(object sender, RoutedEventArgs e)
		{
			// Opens the site through the shell's default handler.
			Process.Start("http://www.calralin.com");
		}
	}
}
