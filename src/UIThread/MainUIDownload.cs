/*
 * Runs a single background worker that downloads queued items one at a time and installs each by
 * its type (resource pack, Java runtime, skin, game client, game objects, mod or shadow pack),
 * then reflects progress in the main window. Callers add items to the shared synchronized queue
 * with AddDownloadItem, which starts the worker task if none is running. The worker takes the
 * first item in ReadyDown state, stores it in m_item so the progress callback and StopThisDownload
 * can reach it, and calls the matching Download method. An item that finishes OK moves to the
 * completed list and leaves the queue; a stopped or failed item stays in the queue with its new
 * state. All UI changes are marshalled through MainUIThread.RunOnUIThread because the worker runs
 * off the UI thread.
 */
using Base;
using Microsoft.Win32;
using MinecraftBase;
using RalnoRio.Win;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace UIThread
{
	public class MainUIDownload
	{
		/// <summary>
		/// Shared by UI callers and the worker task; the Synchronized wrapper guards single calls,
		/// while enumeration takes SyncRoot explicitly in GetCanUseDownloadItem.
		/// </summary>
		public static ArrayList m_queue = ArrayList.Synchronized(new ArrayList());

		/// <summary>
		/// Holds the single worker task; AddDownloadItem replaces it only when it is null or
		/// completed, so at most one worker is started from here at a time.
		/// </summary>
		public static Task m_task;

		/// <summary>
		/// Item the worker is processing now; DownloadCallBack writes progress to it and
		/// StopThisDownload cancels it. It is set to null when the worker loop ends.
		/// </summary>
		public static MAIN_DOWNLOAD_ITEM m_item;

		/// <summary>
		/// Cancels the current item's token, which is passed to MCHttpRequest.DownloadBase. Any
		/// exception, for example from a null token or from m_item changing between the check and
		/// the call, is ignored.
		/// </summary>
		public static void StopThisDownload()
		{
			try
			{
				if (MainUIDownload.m_item != null)
				{
					MainUIDownload.m_item.touken.Cancel();
				}
			}
			catch (Exception)
			{
			}
		}

		public static void UpdataDownloadCenter()
		{
			MainUIThread.RunOnUIThread(delegate
			{
				// ArrayList raises no collection-change notifications, so the source is cleared
				// and then set again to make the list view read the queue afresh.
				MainWindow.thisFrm.downloadCenter.listViewDownloading.ItemsSource = null;
				MainWindow.thisFrm.downloadCenter.listViewDownloading.ItemsSource = MainUIDownload.m_queue;
				if (MainUIDownload.m_queue.Count == 0)
				{
					MainWindow.thisFrm.downloadCenter.gridNullListShow.Visibility = Visibility.Visible;
				}
				else
				{
					MainWindow.thisFrm.downloadCenter.gridNullListShow.Visibility = Visibility.Hidden;
				}
			});
		}

		/// <summary>
		/// Marks the item Waiting, gives it a new GUID string and queues it before refreshing the
		/// list, so the UI shows it even if no worker starts.
		/// </summary>
		public static void AddDownloadItem(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Waiting;
			_item.itemGuid = Guid.NewGuid().ToString("");
			MainUIDownload.m_queue.Add(_item);
			MainUIDownload.UpdataDownloadCenter();
			// A completed task cannot be restarted, so a new one is created; when the worker is
			// still running it will see the new item on its next pass.
			if (MainUIDownload.m_task == null || MainUIDownload.m_task.IsCompleted)
			{
				MainUIDownload.m_task = new Task(delegate()
				{
					MainUIDownload.ThreadDownload();
				});
				MainUIDownload.m_task.Start();
			}
		}

		/// <summary>
		/// Returns the first queued item whose state is ReadyDown, in insertion order, or null.
		/// Items in Waiting, Stop or Error state are never returned, so they cannot be picked by
		/// the worker.
		/// </summary>
		public static MAIN_DOWNLOAD_ITEM GetCanUseDownloadItem()
		{
			lock (MainUIDownload.m_queue.SyncRoot)
			{
				foreach (MAIN_DOWNLOAD_ITEM item in MainUIDownload.m_queue)
				{
					if (item.state == DownloadState.ReadyDown)
					{
						return item;
					}
				}
			}
			return null;
		}

		public static void DeleteItem(MAIN_DOWNLOAD_ITEM _item)
		{
			MainUIDownload.m_queue.Remove(_item);
			MainUIDownload.UpdataDownloadCenter();
		}

		/// <summary>
		/// Worker loop: it runs while the queue is non-empty but stops as soon as no ReadyDown item
		/// remains, even if items in other states are still queued.
		/// </summary>
		public static void ThreadDownload()
		{
			MainUIDownload.Show(true);
			while (MainUIDownload.m_queue.Count > 0)
			{
				// Progress is reset before each item because the callback only reports values
				// during an actual transfer.
				MainUIDownload.SetProgress(0);
				MainUIDownload.m_item = MainUIDownload.GetCanUseDownloadItem();
				if (MainUIDownload.m_item == null)
				{
					break;
				}
				MainUIDownload.m_item.state = DownloadState.Download;
				// A new token source per item means a cancel issued for an earlier item does not
				// affect this one.
				MainUIDownload.m_item.touken = new CancellationTokenSource();
				switch (MainUIDownload.m_item.type)
				{
				case DownloadType.Resource:
					// Only an OK result removes the item; a Stop or Error result keeps it queued
					// in that state, which GetCanUseDownloadItem then skips, so it is not retried
					// in this loop.
					if (MainUIDownload.DownloadResource(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.Java:
					if (MainUIDownload.DownloadJava(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.ElfSkin:
					if (MainUIDownload.DownloadElfSkin(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.GameClient:
					if (MainUIDownload.DownloadGameClient(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.GameObjectPack:
					if (MainUIDownload.DownloadGameObject(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.Mod:
					if (MainUIDownload.DownloadMod(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				case DownloadType.ShadowPack:
					if (MainUIDownload.DownloadShadowPack(MainUIDownload.m_item) == DownloadState.OK)
					{
						MainUIDownloadComplete.AddComplete(MainUIDownload.m_item);
						MainUIDownload.m_queue.Remove(MainUIDownload.m_item);
						MainUIDownload.UpdataDownloadCenter();
					}
					break;
				}
				// Half-second pause between items before the queue is checked again.
				Thread.Sleep(500);
			}
			MainUIDownload.m_item = null;
			MainUIDownload.Show(false);
		}

		/// <summary>
		/// Downloads an archive to cachePath and extracts it into the item's game run path using
		/// Encoding.Default, then shows a popup. Exceptions are not caught here and leave
		/// ThreadDownload.
		/// </summary>
		public static DownloadState DownloadShadowPack(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Download;
			MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
			DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(_item.url, _item.cachePath, call, _item.touken);
			if (downloadReturn == DownloadReturn.OK)
			{
				Zip.UnZipAll(_item.cachePath, _item.game.MinecraftRunPath, Encoding.Default);
				_item.state = DownloadState.OK;
				PopMessage.Load(_item.game.MinecraftName + "", 6);
			}
			else
			{
				MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
			}
			return _item.state;
		}

		/// <summary>
		/// Downloads to cachePath, copies the file to usePath, refreshes the mod list and then
		/// selects the mod whose id matches the item's id.
		/// </summary>
		public static DownloadState DownloadMod(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Download;
			MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
			DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(_item.url, _item.cachePath, call, _item.touken);
			if (downloadReturn == DownloadReturn.OK)
			{
				MCFile.CopyFileSafe(_item.cachePath, _item.usePath, true);
				_item.state = DownloadState.OK;
				MainWindow.thisFrm.UpdataUIModListFromThread();
				// The lookup runs after the list refresh so the new mod can be found; the
				// selection itself has to happen on the UI thread.
				Mods.MCMOD mod = Mods.MCMods.GetModFromModElfId(_item.id.ToString());
				MainUIThread.RunOnUIThread(delegate
				{
					MainWindow.thisFrm.dataGridGameMods.SelectedItem = mod;
				});
			}
			else
			{
				MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
			}
			return _item.state;
		}

		/// <summary>
		/// Downloads a skin through a host built from a fixed prefix plus the original URL's host
		/// and path, keeps it under the current directory and opens it with its default program.
		/// Any exception, such as an invalid URL, becomes an Error state.
		/// </summary>
		public static DownloadState DownloadElfSkin(MAIN_DOWNLOAD_ITEM _item)
		{
			try
			{
				_item.state = DownloadState.Download;
				MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
				MainUIDownload.SetMessage("");
				Uri uri = new Uri(_item.url);
				string downloadUrl = "http://test.download.example" + uri.Host + uri.LocalPath;
				string fileName = Path.GetFileName(downloadUrl);
				string downloadPath = MainUIDownload.GetObjectCachePath() + "\\" + fileName;
				string skinPath = MainUIDownload.GetElfSkinCachePath() + "\\" + fileName;
				DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(downloadUrl, downloadPath, call, _item.touken);
				if (downloadReturn == DownloadReturn.OK)
				{
					// Copy with overwrite and then delete, so an existing skin with the same name
					// is replaced and the temporary object file is removed.
					File.Copy(downloadPath, skinPath, true);
					File.Delete(downloadPath);
					Process.Start(skinPath);
					MainUIThread.RunOnUIThread(delegate
					{
						MainUIThread.frmMain.UpdataWebBrowserSkin();
					});
					_item.state = DownloadState.OK;
				}
				else
				{
					MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
				}
				return _item.state;
			}
			catch (Exception)
			{
				MainUIDownload.DownloadReturnOhter(_item, DownloadReturn.Error);
				return _item.state;
			}
		}

		/// <summary>
		/// Downloads an archive and extracts it straight into the process's current directory.
		/// </summary>
		public static DownloadState DownloadGameObject(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Download;
			MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
			DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(_item.url, _item.cachePath, call, _item.touken);
			if (downloadReturn == DownloadReturn.OK)
			{
				Zip.UnZipAll(_item.cachePath, Directory.GetCurrentDirectory());
				_item.state = DownloadState.OK;
			}
			else
			{
				MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
			}
			return _item.state;
		}

		/// <summary>
		/// Like DownloadGameObject, then passes showName to MCDownloadClient.SearchNewClientSelect
		/// once the files exist on disk.
		/// </summary>
		public static DownloadState DownloadGameClient(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Download;
			MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
			DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(_item.url, _item.cachePath, call, _item.touken);
			if (downloadReturn == DownloadReturn.OK)
			{
				Zip.UnZipAll(_item.cachePath, Directory.GetCurrentDirectory());
				MCDownloadClient.SearchNewClientSelect(_item.showName);
				_item.state = DownloadState.OK;
			}
			else
			{
				MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
			}
			return _item.state;
		}

		/// <summary>
		/// Downloads only when MCELFJava\&lt;java_version&gt; is missing under the current
		/// directory; if it exists the item is reported OK without any transfer.
		/// </summary>
		public static DownloadState DownloadJava(MAIN_DOWNLOAD_ITEM _item)
		{
			_item.state = DownloadState.Download;
			MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
			MainUIDownload.SetMessage("" + _item.java.java_version);
			if (!Directory.Exists(Directory.GetCurrentDirectory() + "\\MCELFJava\\" + _item.java.java_version))
			{
				DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(_item.java.url, _item.java.cache_file_path, call, _item.touken);
				if (downloadReturn == DownloadReturn.OK)
				{
					MainUIDownload.SetMessage("");
					// Extracting into the current directory is expected to create that MCELFJava
					// folder; the Java search and list refresh run after extraction so they see
					// it.
					Zip.UnZipAll(_item.java.cache_file_path, Directory.GetCurrentDirectory() + "\\");
					SearchJava.SearchJavaPathNowPath();
					MainUIThread.RunOnUIThread(delegate
					{
						MainWindow.thisFrm.UpdataJavaList();
					});
					File.Delete(_item.java.cache_file_path);
					_item.state = DownloadState.OK;
				}
				else
				{
					MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
				}
			}
			else
			{
				_item.state = DownloadState.OK;
			}
			return _item.state;
		}

		/// <summary>
		/// Installs a resource pack into the game's resourcepacks folder, reusing a copy in the
		/// shared pack cache when one exists and otherwise downloading it first. usePath and
		/// cachePath are overwritten with the computed paths.
		/// </summary>
		public static DownloadState DownloadResource(MAIN_DOWNLOAD_ITEM _item)
		{
			try
			{
				MainUIDownload.SetMessage("");
				_item.state = DownloadState.Download;
				Uri uri = new Uri(_item.url);
				string downloadUrl = "http://test.download.example" + uri.Host + uri.LocalPath;
				string fileName = Path.GetFileName(downloadUrl);
				string downloadPath = MainUIDownload.GetObjectCachePath() + "\\" + fileName;
				string packPath = MCDirectory.CheckAndCreateDirectory(_item.game.MinecraftRunPath + "\\resourcepacks\\") + fileName;
				string cachedPackPath = MainUIDownload.GetResPackCachePath() + "\\" + fileName;
				_item.usePath = packPath;
				_item.cachePath = cachedPackPath;
				// Cache hit: no transfer happens, so the callback never fires and progress is set
				// to 100 directly.
				if (File.Exists(cachedPackPath))
				{
					File.Copy(cachedPackPath, packPath, true);
					MainUIThread.RunOnUIThread(delegate
					{
						WinPopMsgRunGame.Load(_item.showName + ")", _item.game);
					});
					// When use is set, the pack is also applied to that game after copying.
					if (_item.use)
					{
						MCResourcePacks.UseThisResourcePack(_item.game, fileName, packPath);
					}
					MainUIDownload.SetProgress(100);
					_item.state = DownloadState.OK;
				}
				else
				{
					MCHttpRequest.DownloadCallBack call = new MCHttpRequest.DownloadCallBack(MainUIDownload.DownloadCallBack);
					DownloadReturn downloadReturn = MCHttpRequest.DownloadBase(downloadUrl, downloadPath, call, _item.touken);
					if (downloadReturn == DownloadReturn.OK)
					{
						// The fresh download is moved into the pack cache and then copied to the
						// game, so the next request for the same file name takes the cache path.
						// Any exception during these steps is turned into Error by the catch
						// below.
						File.Move(downloadPath, cachedPackPath);
						File.Copy(cachedPackPath, packPath, true);
						MainUIThread.RunOnUIThread(delegate
						{
							WinPopMsgRunGame.Load(_item.showName + ")", _item.game);
						});
						if (_item.use)
						{
							MCResourcePacks.UseThisResourcePack(_item.game, fileName, packPath);
						}
						MainUIDownload.SetMessage("");
						_item.state = DownloadState.OK;
					}
					else
					{
						MainUIDownload.DownloadReturnOhter(_item, downloadReturn);
					}
				}
				return _item.state;
			}
			catch (Exception)
			{
				MainUIDownload.DownloadReturnOhter(_item, DownloadReturn.Error);
				return _item.state;
			}
		}

		/// <summary>
		/// Maps a non-OK download result to the item's state. Stop and Error reset the message and
		/// fill the bar; any other value leaves the state as Download, which is still not OK, so
		/// the worker keeps the item queued.
		/// </summary>
		public static void DownloadReturnOhter(MAIN_DOWNLOAD_ITEM _item, DownloadReturn _ret)
		{
			if (_ret == DownloadReturn.Stop)
			{
				MainUIDownload.SetMessage("");
				MainUIDownload.SetProgress(100);
				_item.state = DownloadState.Stop;
			}
			else if (_ret == DownloadReturn.Error)
			{
				MainUIDownload.SetMessage("");
				MainUIDownload.SetProgress(100);
				_item.state = DownloadState.Error;
			}
		}

		/// <summary>
		/// Returns the shared pack cache folder under the current directory, creating it if needed;
		/// the extra existence check creates it again if CheckAndCreateDirectory did not.
		/// </summary>
		public static string GetResPackCachePath()
		{
			string result = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + "\\.minecraft\\resourcepacks");
			if (!Directory.Exists(result))
			{
				Directory.CreateDirectory(result);
			}
			return result;
		}

		/// <summary>
		/// Temporary folder for files still being downloaded; it has a trailing separator, so
		/// callers that append another give a doubled one, which Windows paths accept.
		/// </summary>
		public static string GetObjectCachePath()
		{
			string result = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory() + "\\Download\\objects\\");
			if (!Directory.Exists(result))
			{
				Directory.CreateDirectory(result);
			}
			return result;
		}

		public static string GetElfSkinCachePath()
		{
			string result = MCDirectory.CheckAndCreateDirectory(Directory.GetCurrentDirectory());
			if (!Directory.Exists(result))
			{
				Directory.CreateDirectory(result);
			}
			return result;
		}

		/// <summary>
		/// Progress handler given to DownloadBase; it writes to m_item rather than a parameter, so
		/// it relies on the worker having set m_item first. It always returns true.
		/// </summary>
		public static bool DownloadCallBack(int _proportion)
		{
			MainUIDownload.m_item.progress = _proportion;
			MainUIDownload.SetProgress(_proportion);
			return true;
		}

		/// <summary>
		/// True resets the status text and both progress values and shows the download panel with
		/// the stop button; false hides the panel and the small progress control.
		/// </summary>
		public static void Show(bool _open)
		{
			MainUIThread.RunOnUIThread(delegate
			{
				if (_open)
				{
					MainUIDownload.ShowCloseButton(true);
					MainWindow.thisFrm.textBlockDownload.Text = "";
					MainWindow.thisFrm.progressBarDownload.IsIndeterminate = false;
					MainWindow.thisFrm.progressBarDownload.Value = 0.0;
					MainWindow.thisFrm.progressDownload.Visibility = Visibility.Visible;
					MainWindow.thisFrm.gridDownload.Visibility = Visibility.Visible;
					return;
				}
				MainWindow.thisFrm.progressDownload.Visibility = Visibility.Hidden;
				MainWindow.thisFrm.gridDownload.Visibility = Visibility.Hidden;
			});
		}

		public static void ShowCloseButton(bool _open)
		{
			MainUIThread.RunOnUIThread(delegate
			{
				if (_open)
				{
					MainWindow.thisFrm.imageDownloadStop.Visibility = Visibility.Visible;
					// The wider right margin makes room for the stop image; the hidden case uses
					// an equal 10 on both sides.
					MainWindow.thisFrm.progressBarDownload.Margin = new Thickness(10.0, 0.0, 21.0, 10.0);
				}
				else
				{
					MainWindow.thisFrm.imageDownloadStop.Visibility = Visibility.Hidden;
					MainWindow.thisFrm.progressBarDownload.Margin = new Thickness(10.0, 0.0, 10.0, 10.0);
				}
			});
		}

		public static void SetMessage(string _str)
		{
			MainUIThread.RunOnUIThread(delegate
			{
				MainWindow.thisFrm.textBlockDownload.Text = _str;
			});
		}

		/// <summary>
		/// Both progress controls get the same value, which is 0 to 100 as passed by the callback
		/// and by the state handlers.
		/// </summary>
		public static void SetProgress(int _progress)
		{
			MainUIThread.RunOnUIThread(delegate
			{
				MainWindow.thisFrm.progressDownload.Value = _progress;
				MainWindow.thisFrm.progressBarDownload.Value = _progress;
			});
		}

		public static void SetIsIndeterminate(bool _open)
		{
			MainUIThread.RunOnUIThread(delegate
			{
				MainWindow.thisFrm.progressBarDownload.IsIndeterminate = _open;
			});
		}

	}
}
