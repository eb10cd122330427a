/*
 * Runs the game launch on a worker thread. It first copies the launcher settings from the main
 * window on the UI thread, then checks in order: that a Java runtime exists, that the requested
 * memory suits it, that a client is chosen, and that the client's Java requirements are met,
 * swapping in another runtime when needed. It then opens the progress window, checks or fetches
 * asset indexes, and logs in either offline with a cached UUID or online through authentication.
 * Finally it starts the game process and waits for its window. A failed check closes the progress
 * window, may offer a download, and ends the launch. All steps share the static frmMain reference,
 * so MainUIThreadInit must run first.
 */
using Base;
using RalnoRio;
using RalnoRio.MCClient;
using RalnoRio.Win;
using RalnoRio.MinecraftBase;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace UIThread
{
    class MainUIStartGame
    {
        #region 加载UI

        //主线程UI句柄
        public static MainWindow frmMain = null;

        //初始化UI
        public static void MainUIThreadInit(MainWindow _frmMain)
        {
            frmMain = _frmMain;
        }

        //弹出ＭｅｓｓａｇｅＢｏｘ
        private static void ShowMainMessageBox( string _message )
        {
            // Sends the box to the UI thread so it can be called from the launch worker thread.
            // The YesNo prompts elsewhere in this class call MessageBox.Show directly on whatever
            // thread runs them.
            MainUIThread.RunOnUIThread(() =>
            {
                System.Windows.MessageBox.Show( _message,
                  "信息", MessageBoxButton.OK, MessageBoxImage.Information);
            });
        }

        //获取java，如果失败直接返回空
        private static JAVA_VER CheckJava(JAVA_VER _java)
        {
            JAVA_VER _new_java = null;
            // A runtime already chosen in the Java box is returned as it is, with no check. Only
            // null starts the automatic search.
            if (_java == null)
            {
                //未指定，自动查找
                _new_java = SearchJava.AutoSelectJava();

                if (_new_java == null)
                {
                    // Closes the progress window before asking. A Yes starts the Java 8 download,
                    // and null is returned either way, so the caller stops this launch.
                    WinRunGame.WinClose();
                    //提示用户下载java
                    if (System.Windows.MessageBox.Show("未找到java运行环境，立即去下载java安装文件？",
                        "信息", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        //下载并安装
                        MCDownloadJava mcDownloadJava = new MCDownloadJava();
                        mcDownloadJava.DownloadJavaVersion("8");
                    }
                    //返回 
                    return null;
                }
                else
                {
                    return _new_java;
                }
            }
            else
            {
                return _java;
            }
        }

        //获取游戏数据，如果失败直接返回空
        private static bool CheckGame( MCGAMECLIENT _game)
        {
            // Null means no client is selected. The result is false whatever the user answers; a
            // Yes only opens the client download on the UI thread.
            if (_game == null)
            {
                WinRunGame.WinClose();
                //提示用户下载游戏
                if (System.Windows.MessageBox.Show("未指定Minecraft版本，立即下载 离线资源包 和 客户端 安装文件？",
                    "信息", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    //返回游戏版本下载
                    MainUIThread.RunOnUIThread(() =>
                    {
                        DownloadClient.Load();
                    });

                }
                //返回 
                return false;

            }
            else
            {
                return true;
            }
        }

        //检查游戏依赖包文件是否存在 如果错误返回false
        private static bool CheckGameResPack( MCGAMECLIENT _game )
        {
            // Any exception while scanning the folder is treated like a missing pack and gives
            // false.
            try
            {
                if ( Directory.Exists( _game.MinecraftAssetsPathFull ) == false )
                {
                    return false;
                }

                //判断文件夹中的文件数量
                int t_filecount = Directory.GetFiles( _game.MinecraftAssetsPathFull, "*", SearchOption.AllDirectories ).Length;
                // Fewer than 64 files, counted through all subfolders, counts as an absent pack.
                // ThreadStartGame then asks the user before fetching indexes.
                if ( t_filecount < 64 )
                {
                    return false;
                }

                //目录存在记录中的一般都不会有问题
                return true;
            }
            catch ( Exception )
            {
                //发生异常
                return false;
            }
        }

        //玩家用户名（兼容以前版本）
        private static String CheckPlayName()
        {
            //正版登录
            if ((GameLoginMode)frmMain.comboBoxLoginMode.SelectedIndex == GameLoginMode.mojang)
            {
               // In online mode the name box is used only as given. An empty box yields "Steve"
               // and the UI is left unchanged.
               if ( frmMain.textPlayerName.Text == "" )
               {
                    return "Steve";
               }
               return frmMain.textPlayerName.Text;
            }
            
            //离线登录
            try
            {
                // Offline mode: called from the UI-thread delegate in ThreadStartGame because it
                // reads and writes controls. An empty name or the default "Steve" opens the name
                // dialog.
                string t_player_name = frmMain.textPlayerName.Text;
                if ( t_player_name == "Steve" || string.IsNullOrEmpty( t_player_name ))
                {
                    //唤起修改用户名窗口
                    RalnoRio.Win.WinSetPlayName.Load();
                }

                // The box is read again after the dialog returns, so whatever it holds then is the
                // name used.
                t_player_name = frmMain.textPlayerName.Text;
                if (string.IsNullOrEmpty( t_player_name ))
                {
                    //任然没有设置则设置为 Steve 的玩家名称
                    t_player_name = "Steve";
                    // Still empty: "Steve" is written back so the UI shows the name that will
                    // actually be launched.
                    frmMain.textPlayerName.Text = "Steve";  //设置UI
                }

 
 
                return t_player_name;
            }
            catch (Exception)
            {
                //发生异常时返回 Steve 的玩家名称
                return "Steve";
            }
        }

        /// <summary>
        /// Result of the two Java checks. IsOk false makes ThreadStartGame abort; a non-null
        /// NewJava replaces the current runtime and the Java box selection.
        /// </summary>
        public class RET_CHECK_CLIENT_JAVAVERSION
        {
            public bool IsOk { get; set; }
            public JAVA_VER NewJava { get; set; }
        }

        //检查java与当前游戏是否匹配，如果不匹配则开始自动搜索适配的java，如果没有找到匹配的则提示用户是否自动下载(需要使用镜像源中的java库)
        private static RET_CHECK_CLIENT_JAVAVERSION CheckClientJavaVersion( MCGAMECLIENT _game, JAVA_VER _java )
        {
            RET_CHECK_CLIENT_JAVAVERSION ret = new RET_CHECK_CLIENT_JAVAVERSION();

            //判断当前客户端是否启用了java
            if (_game.MinecraftJaveVersion == null)
            {
                //未定义
                ret.IsOk = true;
                // A client with no Java requirement list accepts any runtime and leaves NewJava
                // null.
                return ret;
            }
            if ( _game.MinecraftJaveVersion.Count == 0)
            {
                //是空
                ret.IsOk = true;
                // An empty list is handled the same as a missing one.
                return ret;
            }
 
            //目标匹配的java版本号
            string t_targetjava_ver = "";

            //java 列表进行遍历
            foreach (JValue t_java_ver in _game.MinecraftJaveVersion)
            {
                //获取java版本
                t_targetjava_ver = t_java_ver.Value.ToString();
                // A substring test on the runtime's version string, so a requirement "17" accepts
                // a ver of "17.0.2". The first listed version found returns at once, with no
                // replacement.
                if (_java.ver.IndexOf(t_java_ver.ToString()) != -1)
                {
                    //匹配了其中一个
                    ret.IsOk = true;
                    return ret;
                }
            }

            //没有找到匹配的java版本
            JAVA_VER t_newjava = SearchJava.AutoSelectJava(_game.MinecraftJaveVersion);
            // After a full loop without a match, t_targetjava_ver holds the last listed version.
            // For a list ["16","17"], the prompt and the download therefore use "17".
            if (t_newjava == null)
            {
                //没有找到匹配的java版本，是否下载匹配的java版本
                WinRunGame.WinClose();
                //提示用户下载java
                if (System.Windows.MessageBox.Show("Minecraft " + t_targetjava_ver + " 引擎要求指定的java运行环境。\r立即去下载java安装文件？",
                    "信息", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    MCDownloadJava mcDownloadJava = new MCDownloadJava();
                    mcDownloadJava.DownloadJavaVersion(t_targetjava_ver);
                }
                // Whether the user starts the download or declines, this launch is aborted and
                // must be started again.
                ret.IsOk = false;
                return ret;
            }
            else
            {
                //有找到，返回
                ret.IsOk = true;
                // The found runtime is returned so the caller can switch to it and update the Java
                // box.
                ret.NewJava = t_newjava;
                return ret;
            }
        }

        //爆金锭检查
        private static RET_CHECK_CLIENT_JAVAVERSION CheckClientForgeAndJava(MCGAMECLIENT _game, JAVA_VER _java)
        {
            // Runs after CheckClientJavaVersion and gets the runtime that check may already have
            // replaced. The guard compares ver to "8" by exact string equality, so for a Forge
            // 1.13.2 client only a ver of exactly "8" skips the Java 8 search.
            RET_CHECK_CLIENT_JAVAVERSION ret = new RET_CHECK_CLIENT_JAVAVERSION();
            //是否是 1.13.2 并且是forge加载的那么 我们强行把java版本限定为 java8
            if ( _game.MinecraftForge == true && 
                _game.MinecraftGameVersion == "1.13.2" && 
                _java.ver != "8" )
            {
                //搜索java8
                JAVA_VER t_newjava = SearchJava.AutoSelectJava(new JArray("8"));
                // No Java 8 found: the progress window is closed, a Java 8 download is offered,
                // and the launch is aborted whatever the answer.
                if (t_newjava == null)
                {
                    //没有找到匹配的java版本，是否下载匹配的java版本
                    WinRunGame.WinClose();
                    //提示用户下载java
                    if (System.Windows.MessageBox.Show("Forge Minecraft 1.13.2 引擎要求使用java8运行环境。\r1.13.2使用java9及其后续版本启动会爆炸。\r立即去下载java8安装文件？",
                        "信息", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        MCDownloadJava mcDownloadJava = new MCDownloadJava();
                        mcDownloadJava.DownloadJavaVersion("8");
                    }
                    //返回
                    ret.IsOk = false;
                    return ret;
                }
                else
                {
                    //有找到，返回
                    ret.IsOk = true;
                    ret.NewJava = t_newjava;
                    return ret;
                }
            }
            // Non-Forge clients and other versions pass with the runtime unchanged.
            ret.IsOk = true;
            return ret;
        }

        //等待游戏窗口激活，如果失败直接返回空
        private static bool WaitGameRun( System.Diagnostics.Process _process )
        {
            //进行20秒检测 每500毫秒进行一次检测
            for ( int i = 0; i < 40; i++ )
            {
                // Sleeps before each check, so even a window that is already up is reported after
                // at least 500 ms. 40 rounds of 500 ms give a limit of about 20 seconds.
                Thread.Sleep( 500 );

                //如果程序退出直接返回 
                if ( _process.HasExited == true )
                {
                    // A process that has already exited counts as a failure, and CoreRun then
                    // skips the minimize step.
                    return false;
                }

                //当游戏窗口出现时返回
                if ( _process.MainWindowHandle != IntPtr.Zero )
                {
                    // A non-zero main window handle is taken to mean the game window has appeared.
                    return true;
                }
            }

            //超时没有检测到游戏窗口出现也返回
            return false;
        }

 
        //开始游戏之后的显示状态
        public enum GameStartUIState
        {
            Show,
            Hide,
            UpdataText,
        }
        /// <summary>
        /// Show opens the progress window and disables the start button; Hide closes it and enables
        /// the button again. Both go through RunOnUIThread, and this overload ignores UpdataText.
        /// </summary>
        private static void SetStartGameUIState( GameStartUIState _state )
        {
            switch (_state)
            {
                case GameStartUIState.Show:
                    MainUIThread.RunOnUIThread(() =>
                    {
                        WinRunGame.Load();
                        frmMain.btnStartGame.IsEnabled = false;
                    });
                    break;
                case GameStartUIState.Hide:
                    MainUIThread.RunOnUIThread(() =>
                    {
                        WinRunGame.WinClose();
                        frmMain.btnStartGame.IsEnabled = true;
                    });
                    break;
            }
        }

        /// <summary>
        /// Handles only UpdataText and passes the text straight to WinRunGame.ShowText without
        /// RunOnUIThread. Show and Hide do nothing here.
        /// </summary>
        private static void SetStartGameUIState(GameStartUIState _state, string _text )
        {
            switch (_state)
            {
                case GameStartUIState.UpdataText:
                    WinRunGame.ShowText( _text );
                    break;
            }
        }

        /// <summary>
        /// Values come from casting comboBoxLoginMode.SelectedIndex, so index 0 is legacy (offline)
        /// and 1 is mojang. This order must match the items in the box.
        /// </summary>
        public enum GameLoginMode
        {
            legacy,
            mojang,
        };

        #endregion

        #region 启动游戏主线程
        /// <summary>
        /// Launch entry point. The UI-thread delegate first copies every setting into locals, and
        /// all later checks and the login switch use those copies, not the controls.
        /// </summary>
        public static void ThreadStartGame()
        {
            try
            {
                //获取配置  这里注意，需要将需要操作UI的部分放在另个线程中执行，否则会出现跨线程访问的问题
                MCGAMESIZE game_size = null;
                JAVA_VER java = null;
                MCGAMECLIENT game = null;
                int mem = 0;
                int login_mode_index = 0;
                string player_name = "";
                string password = "";
                string email = "";

                // The locals are read right after this call, so the launch relies on the delegate
                // having run by then. An empty window-size selection is reset to the first item.
                MainUIThread.RunOnUIThread(() =>
                {
                    //窗口Size
                    game_size = (MCGAMESIZE)frmMain.comboBoxGameSize.SelectedItem;
                    if (game_size == null)
                    {
                        frmMain.comboBoxGameSize.SelectedIndex = 0;
                        game_size = (MCGAMESIZE)frmMain.comboBoxGameSize.SelectedItem;
                    }
                    //MC版本
                    game = (MCGAMECLIENT)frmMain.comboBoxGameClient.SelectedItem;
                    //分配内存
                    mem = Convert.ToInt32(frmMain.comboBoxGameMem.Text);
                    //Java
                    java = (JAVA_VER)frmMain.comboBoxJava.SelectedItem;

                    //登录模式
                    login_mode_index = frmMain.comboBoxLoginMode.SelectedIndex;
                    //正版登录
                    email = frmMain.textEMail.Text;     //用户名(正版登录中是邮箱字段)
                    password = frmMain.passwordBoxLogin.Password;     //用户密码(正版登录中是密码字段)
                                                                      //离线登录
                    player_name = CheckPlayName();
                });

                //获取java，如果失败直接返回空
                java = CheckJava( java );
                // Without a runtime the launch ends before the progress window is shown; CheckJava
                // has already prompted the user.
                if ( java == null )
                {
                    return;
                }

                //进行内存设置安全性判断，如果是32位的java那么分配内存必须小于1G
                if ( java.x64 == false && mem > 1024 )
                {
                    // A 32-bit runtime asked for more than 1024 is limited to 1024, so 2048
                    // becomes 1024. The memory box and a notice are updated to match.
                    mem = 1024;
                    //UI更改
                    MainUIThread.RunOnUIThread(() =>
                    {
                        frmMain.comboBoxGameMem.Text = "1024";
                        PopMessage.Load("检测到分配的内存过多，当前使用的java为x32位；请使用x64的java加载这么多内存。已更正",
                            8 );
                    });
                }

                //获取游戏数据，如果失败直接返回空
                if ( CheckGame( game ) == false )
                {
                    return;
                }

                //检查java与当前游戏是否匹配，如果不匹配则开始自动搜索适配的java，如果没有找到匹配的则提示用户是否自动下载(需要使用镜像源中的java库)
                RET_CHECK_CLIENT_JAVAVERSION ret1 = CheckClientJavaVersion( game, java);
                // Abort when the client needs a Java version that could not be found.
                if (!ret1.IsOk)
                {
                    return;
                }
                //替换java
                if (ret1.NewJava != null)
                {
                    // The replacement is also selected in the Java box, so the UI shows the
                    // runtime actually used.
                    java = ret1.NewJava;
                    MainUIThread.RunOnUIThread(() =>
                    {
                        frmMain.comboBoxJava.SelectedItem = java;   //修改UI选择项
                    });
                }

                //爆金锭检查
                RET_CHECK_CLIENT_JAVAVERSION ret2 = CheckClientForgeAndJava(game, java);
                // This second check already sees the runtime swapped in above.
                if (!ret2.IsOk)
                {
                    return;
                }
                //替换java
                if (ret2.NewJava != null)
                {
                    java = ret2.NewJava;
                    MainUIThread.RunOnUIThread(() =>
                    {
                        frmMain.comboBoxJava.SelectedItem = java;   //修改UI选择项
                    });
                }

                //设置UI运行状态 执行一次 SetStartGameUIState(GameStartUIState.Show); 显示出界面出来
                SetStartGameUIState( GameStartUIState.Show );

                //检查游戏依赖包文件是否存在 如果错误返回false
                MCIndexes mcIndexes = new MCIndexes();
                // A present asset folder goes straight to the full index check. A missing or
                // sparse folder asks first: Yes runs the same full check, and No fetches only the
                // language files.
                if (CheckGameResPack( game ) )
                {
                    mcIndexes.CheckClientIndex( game );      //位制的文件无需处理，加快加载速度
                }
                else
                {
                    //弹出人机认证
                    if (System.Windows.MessageBox.Show("检测到您是第一次运行当前MC版本，需要进行人机认证。\r进行人机认证才能继续运行此客户端？",
                        "信息", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                    {
                        mcIndexes.CheckClientIndex(game);      //位制的文件无需处理，加快加载速度
                    }
                    else
                    {
                        mcIndexes.CheckClientIndexLang(game);      //不进行人机认证，只下载语言包
                    }
                }


                // Progress text shown while the login and the start are prepared.
                SetStartGameUIState( GameStartUIState.UpdataText, "启动中" );

                //启动游戏线程
                StartMinecraft startMinecraft = new StartMinecraft(java, game, mem );

                //离线登录模式的玩家处理
                if ( String.IsNullOrEmpty( player_name ))
                {
                    // Fallback player name when the resolved name is empty.
                    player_name = "100000";
                }

                //重新设置计数器
                CounterUpdata( game );

                //选择登录模式
                GameLoginMode t_mode = (GameLoginMode)login_mode_index;
                // An index outside the enum matches no case, so no game is started, and the
                // progress window is still hidden below.
                switch (t_mode)
                {
                    case GameLoginMode.legacy:
                        //离线登录
                        string t_uuid = UUIDCache.GetUUID( game, player_name );     //从缓存中读取UUID
                        // Offline start: the UUID is cached per client and player name, and the
                        // access token is empty.
                        CoreRun( java, game, mem, game_size, "legacy", player_name, t_uuid, "" );
                        break;
                    case GameLoginMode.mojang:
                        //正版登录
                        SetStartGameUIState( GameStartUIState.UpdataText, "正在验证账户" );
                        LOGINDATA logindata = AuthMojang( email, password );
                        // AuthMojang returns null after showing its own error, so CoreRun is
                        // skipped.
                        if ( logindata != null )
                        {
                            CoreRun( java, game, mem, game_size, "mojang", logindata.name, logindata.uuid, logindata.accessToken );
                        }
                        break;
                }
                



                //设置UI运行状态 最后执行一次 SetStartGameUIState(GameStartUIState.Hide);  关闭UI
                SetStartGameUIState(GameStartUIState.Hide);
            }
            catch ( Exception e )
            {
                // An exception anywhere in the chain is logged, the progress window is closed, and
                // the full exception text is shown to the user.
                LogClass.Write(e.ToString());
                //关闭界面
                SetStartGameUIState( GameStartUIState.Hide );

                //弹窗报错
                ShowMainMessageBox(e.ToString());
            }
        }

        //计数器重新设置为指定客户端
        private static void CounterUpdata( MCGAMECLIENT _game )
        {
            //集成统计功能
            ClientRunCounter.AddCount( _game);

            //设置计数器
            if ( string.IsNullOrEmpty( _game.MinecraftGameVersion ) == false )
            {
                // The key joins "MC", the version and, for Forge clients, "Forge", so 1.12.2 with
                // Forge gives "MC1.12.2Forge". An empty version sets no such key.
                EasyCounter.SetKey( "MC" + _game.MinecraftGameVersion + ( _game.MinecraftForge ? "Forge" : "" ) );
            }
            if (string.IsNullOrEmpty( _game.RalnoRioId) == false)
            {
                // A second key is set from RalnoRioId only when that id is present.
                EasyCounter.SetKey("MCNAME" + _game.RalnoRioId);
            }
        }

        //验证用户,如果失败直接返回空
        private static LOGINDATA AuthMojang( string _email, string _password )
        {
            LOGINDATA t_logindata = null;
            // Without saved auth data, email and password are required and a fresh login is made.
            // With saved data, that record is validated and the typed credentials are not used.
            if ( AppConfig.m_config.mojangAuthData == null )
            {
                if ( string.IsNullOrEmpty( _email ) || string.IsNullOrEmpty( _password ) )
                {
                    SetStartGameUIState( GameStartUIState.Hide );
                    //空验证信息
                    ShowMainMessageBox( "未输入用户名称或者密码" );
                    return null;
                }

                //重新登录
                t_logindata = Login.LoginMinecraft( _email, _password );      //正式模式
                // An empty errorMessage marks success. The login display is then refreshed through
                // ThreadUpdataLoginUI from this worker thread.
                if ( string.IsNullOrEmpty( t_logindata.errorMessage ) )
                {
                    frmMain.ThreadUpdataLoginUI();      //更新登录用户图像
                }
                else
                {
                    SetStartGameUIState( GameStartUIState.Hide );
                    //空验证信息
                    ShowMainMessageBox("验证账户错误：" + t_logindata.errorMessage );
                    // Each failure path hides the progress window and shows its own message, so
                    // the caller only has to skip CoreRun on null.
                    return null;
                }
            }
            else
            {
                SetStartGameUIState( GameStartUIState.UpdataText, "正在验证账户" );
                t_logindata = AppConfig.m_config.mojangAuthData;

                //允许使用保存的登录记录

                if ( Login.ValidateMinecraft( t_logindata ) == false )
                {
                    //登录失效
                    AppConfig.m_config.mojangAuthData = null;
                    // Invalid saved data is removed from the config, so the next launch needs a
                    // fresh login with email and password.
                    frmMain.ThreadUpdataLoginUI();      //更新登录用户图像

                    //提示错误
                    SetStartGameUIState( GameStartUIState.Hide );
                    ShowMainMessageBox( "您最近一次的登录记录已失效.如果以上操作无效，请切换到离线登录模式试试" );
                    return null;
                }
            }
            // Either the fresh login or the validated saved record. Its name, uuid and accessToken
            // are passed on to CoreRun.
            return t_logindata;
        }

        //运行游戏并等待游戏窗口出现
        private static void CoreRun( JAVA_VER _java, MCGAMECLIENT _game, int _mem, 
            MCGAMESIZE _game_size, string _login_mode, string _player_name, string _player_uuid, string _player_access_token )
        {
            //启动游戏
            StartMinecraft startMinecraft = new StartMinecraft(_java, _game, _mem);
            // Passes the player data, the fixed launcher name, the login mode string ("legacy" or
            // "mojang") and the cmd value of the chosen window size.
            STARTMINECRAFTRET ret = startMinecraft.RunGame(_player_name, _player_uuid,
                 _player_access_token, "RalnoRio", _login_mode, _game_size.cmd);
            //判断程序是否正常运行
            if (ret.ok==false)
            {
                //关闭界面
                SetStartGameUIState(GameStartUIState.Hide);
                // On a failed start the progress window is closed here and RunGame's message is
                // shown. ThreadStartGame still calls Hide again afterwards.
                ShowMainMessageBox("游戏启动失败，返回错误 " + ret.message + "  如果您是第一次启动此版本，请检查网络或者重新下载资源文件");
                return;
            }

            //显示出加载中图像
            SetStartGameUIState(GameStartUIState.UpdataText, "载入游戏" );
            //等待游戏运行
            if ( WaitGameRun( ret.process) == true)
            {
                //关闭界面
                MainUIThread.RunOnUIThread(() =>
                {
                    // Runs on the UI thread because it touches windows. The main window is
                    // minimized only when none of the listed named windows is open. More than 10
                    // mods also brings up a notice about the longer loading time.
                    SetStartGameUIState( GameStartUIState.Hide );
                    //隐藏窗口
                    //有模式窗口打开时执行最小化操作会造成问题，这里调用判断是否有模式窗口开启，如果没有直接最小化窗口
                    if ( IsWindowOpen<Window>("CrashReport") == false &&       //上次游戏崩溃报告
                         IsWindowOpen<Window>("Welcome") == false &&         //欢迎
                         IsWindowOpen<Window>("AgreementDialogWindow") == false &&       //Hello
                         IsWindowOpen<Window>("GameDownload") == false &&       //下载游戏
                         IsWindowOpen<Window>("AuthLogin") == false &&                    //验证
                         IsWindowOpen<Window>("JavaSelect") == false &&       //java选择
                         IsWindowOpen<Window>("Download") == false &&     //资源重置
                         IsWindowOpen<Window>("AppUpdata") == false &&     //应用程序升级
                         IsWindowOpen<Window>("TwoWindow") == false )     //服务器选择
                        MainWindow.thisFrm.WindowState = WindowState.Minimized;

                    //按照用户的模组数量判断游戏加载时间
                    if ( _game.MinecraftModCount > 10 )
                    {
                        //弹出提示
                        PopMessage.Load( "检测到您的游戏加载模组较多，加载时间可能会加长，请耐心等待", 6 );
                    }
                });
            }
        }

        //泛型的窗口查找方法，可以检查特定窗口实例是否已存在，并且可以根据窗口的 Name 属性来区分不同的窗口
        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            // With a name, only windows of type T whose Name equals it exactly count. With an
            // empty name, any open window of type T counts.
            if (!string.IsNullOrEmpty(name))
                return Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name));
            return Application.Current.Windows.OfType<T>().Any();
        }
        #endregion
    }


}
