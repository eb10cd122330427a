/*
 * Builds JSON request bodies for an authentication server's "authenticate" and "validate"
 * endpoints, posts them, and turns the replies into LOGINDATA results. LoginMinecraft sends the
 * credentials plus the configured clientToken. On success it fills a LOGINDATA, stores it and the
 * raw reply in AppConfig, and saves the config. On failure it returns a LOGINDATA carrying only
 * errorMessage. ValidateMinecraft posts a stored token pair and treats status 204 as valid. Both
 * go through PostWebRequest, which reports the body and status code and turns web errors into an
 * empty body.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Base
{
    /// <summary>
    /// Result of a login attempt: on success every field except errorMessage is filled, and on a
    /// handled failure only errorMessage is set.
    /// </summary>
    internal class LOGINDATA
    {
        private string m_name;
        public string name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        private string m_uuid;
        public string uuid
        {
            get
            {
                return m_uuid;
            }
            set
            {
                m_uuid = value;
            }
        }

        private string m_user_id;
        public string user_id
        {
            get
            {
                return m_user_id;
            }
            set
            {
                m_user_id = value;
            }
        }

        private string m_accessToken;
        public string accessToken
        {
            get
            {
                return m_accessToken;
            }
            set
            {
                m_accessToken = value;
            }
        }

        private string m_clientToken;
        public string clientToken
        {
            get
            {
                return m_clientToken;
            }
            set
            {
                m_clientToken = value;
            }
        }

        private string m_errorMessage;
        public string errorMessage
        {
            get
            {
                return m_errorMessage;
            }
            set
            {
                m_errorMessage = value;
            }
        }
    }

    /// <summary>
    /// Outcome of one PostWebRequest call: ret holds the response body, or is empty after a web
    /// error, and ret_code holds the HTTP status; error_message is not assigned anywhere in this
    /// file.
    /// </summary>
    internal class LOGINPOSTRET
    {
        //返回的数据
        private string m_ret;
        public string ret
        {
            get
            {
                return m_ret;
            }
            set
            {
                m_ret = value;
            }
        }

        /// <summary>
        /// Stays at its default value 0 when a web error brought no response at all, so it then
        /// matches no named status such as Forbidden or NoContent.
        /// </summary>
        private HttpStatusCode m_ret_code;
        public HttpStatusCode ret_code
        {
            get
            {
                return m_ret_code;
            }
            set
            {
                m_ret_code = value;
            }
        }


        private string m_error_message;
        public string error_message
        {
            get
            {
                return m_error_message;
            }
            set
            {
                m_error_message = value;
            }
        }
    }

    internal class Login
    {
        //登录验证服务器的根地址, 取自 App.config 的 AuthServerRoot
        private static readonly string m_auth_root = System.Configuration.ConfigurationManager.AppSettings["AuthServerRoot"] ?? "https://authserver.mojang.com/";

        private static readonly string m_url = m_auth_root + "authenticate";//登录验证服务器
        private static readonly string m_url_validate = m_auth_root + "validate";//登录验证服务器

        /// <summary>
        /// 用户登录
        /// </summary>
        /// <param name="_email"></param>
        /// <param name="_password"></param>
        /// <returns></returns>
        public static LOGINDATA LoginMinecraft(string _email, string _password)
        {
            // Request body: agent name and version, the trimmed username, the password as given,
            // and requestUser true so that the reply includes the "user" object whose id is read
            // below.
            JObject root = new JObject();
            JObject agent = new JObject();
            agent["name"] = "Minecraft";
            agent["version"] = 1;
            root["agent"] = agent;
            root["username"] = _email.Trim();
            root["password"] = _password;
            root["requestUser"] = true;
            // The configured clientToken must not be null, because Trim is called on it.
            root["clientToken"] = AppConfig.m_config.clientToken.Trim();
            string login_data = root.ToString();
            // Only the endpoint URL is logged here; the body holding the password is not.
            LogClass.Write("login_data:" + m_url);
            LOGINPOSTRET loginret = PostWebRequest(m_url, login_data);
            string ret = loginret.ret;
            LogClass.Write("login return:" + loginret.ret_code.ToString());
            // PostWebRequest swallows web errors and returns an empty body, so any non-403
            // failure, including no connection at all, reaches the empty-body branch and is
            // reported as a network error.
            if (loginret.ret_code == HttpStatusCode.Forbidden)//返回403错误 用户名或密码错误
            {
                // A 403 returns at once with only errorMessage set, before the body is looked at;
                // the body is empty anyway after a web error.
                return new LOGINDATA { errorMessage="用户名或密码错误"};
            }
            //解析返回的json
            JObject json_ret = null;
            // Any exception thrown while parsing a non-empty body is not caught here and reaches
            // the caller.
            if (!string.IsNullOrEmpty(ret)) { json_ret = JObject.Parse(ret); } else { return new LOGINDATA { errorMessage = "网络异常" }; }
            if ((json_ret != null))
            {/*登录成功，json结构大概应该是这样
                {
                    "user":
                    {
                        "username": "用户邮箱",
                        "preferredLanguage": "zh-cn",
                        "registerIp": "127.0.0.1",
                        "ip": "127.0.0.1",
                        "id": "10 uuid",
                        "registerTime": 1557307030000, 
                        "emailVerified": true,
                        "directMail": false,
                        "serverIp": null,
                        "properties": [],
                        "userAttributes":
                        {
                            "locked": false
                        }
                    },
                        "clientToken": "验证令牌 10",
                        "accessToken": "当前进行的会话的随机标识符 10",
                        "availableProfiles":
                        [
                                {
                                "id": "uuid",
                                "name": "玩家名称"
                                }
                        ],
                        "selectedProfile": 
                        {
                            "id": "uuid",
                            "name": "玩家名称"
                        }
                     }*/
                //判断是否登陆成功，将要返回所有玩家信息
                if (json_ret.Property("error") == null)
                {
                    // Hyphens are removed from accessToken and from the profile id, so "ab-cd"
                    // becomes "abcd"; clientToken and the user id are kept exactly as returned.
                    LOGINDATA _return = new LOGINDATA
                    {
                        accessToken = json_ret["accessToken"].ToString().Replace("-", ""),
                        clientToken = json_ret["clientToken"].ToString(),
                        user_id = json_ret["user"]["id"].ToString(),
                        name = json_ret["selectedProfile"]["name"].ToString(),
                        uuid = json_ret["selectedProfile"]["id"].ToString().Replace("-", "")
                    };
                    //填写数据到结构
                    AppConfig.m_config.mojangAuthData = _return;
                    //保存配置文件
                    AppConfig.m_config.mojangAuthJson = json_ret;
                    // Both config fields are assigned before Save, so the saved file holds the
                    // parsed LOGINDATA and the raw reply together.
                    AppConfig.Save();
                    //返回结果
                    return _return;
                }
                else
                {//登录不成功,读取失败的原因
                    // The "error" field of the reply becomes errorMessage; every other field stays
                    // null.
                    LOGINDATA _return = new LOGINDATA();
                    _return.errorMessage = json_ret["error"].ToString();
                    return _return;
                }
            }
            else//解析返回的JSON错误返回NULL
            {
                return null;
            }
        }



        /// <summary>
        /// 测试Token情况
        /// </summary>
        /// <returns></returns>
        public static bool ValidateMinecraft(LOGINDATA _login_data)
        {
            // Expects the token pair from an earlier successful LoginMinecraft; both tokens must
            // be non-null, because Trim is called on them.
            JObject root = new JObject();
            root["accessToken"] = _login_data.accessToken.Trim();
            root["clientToken"] = _login_data.clientToken.Trim();
            string login_data = root.ToString();
            LogClass.Write("login_data:" + m_url_validate);
            LOGINPOSTRET loginret = PostWebRequest(m_url_validate, login_data);
            LogClass.Write("login return:" + loginret.ret);
            if (loginret == null) { return false; }
            // Only 204 No Content counts as valid. Any other status, including 200 or the 0 left
            // when no response arrived, gives false.
            if (loginret.ret_code == HttpStatusCode.NoContent)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        //post数据到服务器
        public static LOGINPOSTRET PostWebRequest(string postUrl, string paramData)
        {
            // Sends paramData as a UTF-8 JSON POST with a 30-second timeout and a new cookie
            // container, so no cookies carry over between calls. Only WebException is caught;
            // other exceptions reach the caller.
            try
            {
                string ret = string.Empty;
                CookieContainer cookie = new CookieContainer();
                byte[] postData = Encoding.UTF8.GetBytes(paramData);
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(new Uri(postUrl));
                webReq.CookieContainer = cookie;
                webReq.Method = "POST";
                // A null proxy makes the request bypass the system proxy settings.
                webReq.Proxy = null;
                webReq.ContentType = "application/json";
                webReq.ContentLength = postData.Length;
                webReq.Timeout = 30000;
                Stream outData = webReq.GetRequestStream();
                outData.Write(postData, 0, postData.Length);
                outData.Close();
                // GetResponse throws WebException for error statuses such as 403, so those replies
                // arrive through the catch block with an empty body rather than here.
                HttpWebResponse res = (HttpWebResponse)webReq.GetResponse();
                StreamReader sr = new StreamReader(res.GetResponseStream(), Encoding.UTF8);
                ret = sr.ReadToEnd();
                LOGINPOSTRET _loginret = new LOGINPOSTRET();
                _loginret.ret = ret;
                _loginret.ret_code = res.StatusCode;
                sr.Close();
                res.Close();
                outData.Close();
                return _loginret;
            }
            catch (WebException ex)
            {
                // After a web error the body is always empty. The status is taken from the
                // server's response when there is one; otherwise it is left at 0.
                LOGINPOSTRET _loginret = new LOGINPOSTRET();
                _loginret.ret = "";
                if (ex.Response != null)//能通信
                {
                    _loginret.ret_code = ((HttpWebResponse)(ex.Response)).StatusCode;
                    // Closing the error response releases its connection.
                    ex.Response.Close();
                }
                return _loginret;
            }
        }
    }
}
