// Stands in for the online-class platform's HTTP API: every /api/... path and /oauth/token that
// MiroVan.Services calls, served on 127.0.0.1 with HttpListener. State (accounts, tokens, courses,
// lessons, courseware, homework, comments, gifts) is kept in memory, seeded from seed.json in the
// program's folder. Start: `mono MiroVanServer.exe 18080`, or `new Server(port).Start()` in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiroVanServer
{
    public class Server
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Paths answered without a token.</summary>
        private static readonly HashSet<string> Open = new HashSet<string>
        {
            "/oauth/token", "/api/v1.0/account/login", "/api/v1.0/account/sendRegTicket", "/api/v1.0/account/register",
            "/api/v1.0/account/sendTicketForForgetPwd", "/api/v1.0/account/updatePwdByAccount"
        };

        /// <summary>Paths whose callers read the answer as it is, without the {success, reason, result} envelope.</summary>
        private static readonly HashSet<string> Bare = new HashSet<string> { "/oauth/token", "/api/v1.0/comment/mines", "/api/v1.0/comment/toMines" };

        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;
        private readonly Dictionary<string, Func<Call, JToken>> _routes;
        private readonly Dictionary<string, Token> _tokens = new Dictionary<string, Token>();
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        private readonly Random _random = new Random();
        private readonly object _gate = new object();
        private readonly string _prefix;

        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            new Server(port).Start();
            Console.WriteLine($"MiroVanServer on http://127.0.0.1:{port}/");
            Thread.Sleep(Timeout.Infinite);
        }

        public Server(int port)
        {
            _prefix = $"http://127.0.0.1:{port}";
            _listener.Prefixes.Add(_prefix + "/");
            _data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json")));
            // Seeded files are served from files/ beside the seed, under this server's address.
            foreach (var v in _data.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v.Value).StartsWith("/files/")))
                v.Value = _prefix + v.Value;
            var now = DateTime.UtcNow;
            foreach (var p in _data.Descendants().OfType<JProperty>().Where(p => (p.Name.EndsWith("Time") || p.Name.EndsWith("Date")) && p.Value.Type == JTokenType.Integer).ToList())
                p.Value = Ms(now.AddMinutes((long)p.Value));
            foreach (var l in Items("lessons"))
            {
                l["endTime"] = (long)l["classTime"] + (long)l["minutes"] * 60000;
                l["status"] = (long)l["endTime"] < Now ? 2 : (long)l["classTime"] <= Now ? 1 : 0;
            }
            _routes = Routes();
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = _listener.GetContext(); }
                    catch (Exception) { return; }
                    // Each request on its own thread: a paused download (a reader that stops reading) holds only its own,
                    // and a reader that goes away ends only its own answer.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        try { Answer(context); }
                        catch (Exception) { context.Response.Abort(); }
                    });
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop() => _listener.Close();

        /// <summary>Ends the life of every access token issued so far (and of the refresh tokens too), as time would.</summary>
        public void ExpireTokens(bool refreshTokensToo)
        {
            lock (_gate)
                foreach (var t in _tokens.Values.Where(t => !t.Refresh || refreshTokensToo)) t.Expires = DateTime.MinValue;
        }

        private void Answer(HttpListenerContext context)
        {
            var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
            if (path.StartsWith("/files/"))
            {
                ServeFile(context, path.Substring("/files/".Length));
                return;
            }
            var status = 200;
            JToken body;
            try
            {
                Func<Call, JToken> route;
                if (!_routes.TryGetValue(path, out route)) throw new ApiError("接口不存在", "10404", 404);
                var call = new Call { Form = ReadForm(context.Request) };
                lock (_gate)
                {
                    if (!Open.Contains(path))
                    {
                        Token token;
                        var raw = context.Request.Headers["Authorization"] ?? "";
                        if (!_tokens.TryGetValue(raw, out token) || token.Refresh || token.Expires < DateTime.UtcNow)
                            throw new ApiError("登录已过期，请重新登录", "10401");
                        call.User = Find("users", token.UserId);
                    }
                    var result = route(call);
                    body = Bare.Contains(path)
                        ? result
                        : new JObject { ["success"] = true, ["reason"] = "成功", ["result"] = result };
                }
            }
            catch (ApiError e)
            {
                status = e.Status;
                body = new JObject { ["success"] = false, ["reason"] = e.Message, ["errorCode"] = e.Code };
            }
            catch (Exception e)
            {
                status = 500;
                body = new JObject { ["success"] = false, ["reason"] = e.Message, ["errorCode"] = "10500" };
            }
            var bytes = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// GET /files/{key}: a seeded file, or an object uploaded to the storage stand-in
        /// (OssObjects/{bucket}/{key} in the working folder), which the platform serves under /files/.
        /// </summary>
        private static void ServeFile(HttpListenerContext context, string key)
        {
            var seeded = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files", key);
            var file = File.Exists(seeded) ? seeded : Directory.Exists("OssObjects")
                ? Directory.GetDirectories("OssObjects").Select(b => Path.Combine(b, key)).FirstOrDefault(File.Exists)
                : null;
            if (file == null)
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            var bytes = File.ReadAllBytes(file);
            var from = context.Request.Headers["Range"] == null ? 0 : int.Parse(context.Request.Headers["Range"].Substring(6).Split('-')[0]);
            context.Response.StatusCode = from == 0 ? 200 : 206;
            context.Response.ContentLength64 = bytes.Length - from;
            context.Response.OutputStream.Write(bytes, from, bytes.Length - from);
            context.Response.Close();
        }

        private Dictionary<string, Func<Call, JToken>> Routes() => new Dictionary<string, Func<Call, JToken>>
        {
            // accounts and tokens
            ["/api/v1.0/account/login"] = c =>
            {
                var user = Items("users").FirstOrDefault(u => S(u["phone"]) == c["account"] && u["password"] != null && S(u["password"]) == c["password"]);
                if (user == null) throw new ApiError("账号或密码错误");
                user["lastloginTime"] = Now;
                var userBase = new JObject();
                foreach (var key in new[] { "id", "phone", "registerTime", "lastloginTime", "status", "type" }) userBase[key] = user[key];
                return new JObject { ["accessToken"] = Issue(S(user["id"])), ["userBase"] = userBase };
            },
            ["/oauth/token"] = c =>
            {
                Token token;
                if (c["grant_type"] != "refresh_token" || !_tokens.TryGetValue(c["refresh_token"] ?? "", out token) || !token.Refresh || token.Expires < DateTime.UtcNow)
                    throw new ApiError("invalid_grant", "10401", 400);
                _tokens.Remove(c["refresh_token"]);
                return Issue(token.UserId);
            },
            ["/api/v1.0/account/sendRegTicket"] = c =>
            {
                if (Items("users").Any(u => S(u["phone"]) == c["phone"])) throw new ApiError("该手机号已注册");
                return NewCode("reg", c);
            },
            ["/api/v1.0/account/sendTicketForForgetPwd"] = c =>
            {
                Need(Items("users").FirstOrDefault(u => S(u["phone"]) == c["phone"]), "该手机号未注册");
                return NewCode("pwd", c);
            },
            ["/api/v1.0/account/register"] = c =>
            {
                if (string.IsNullOrEmpty(c["password"]) || c["password"] != c["confirmPassword"]) throw new ApiError("两次输入的密码不一致");
                if (Items("users").Any(u => S(u["phone"]) == c["phone"])) throw new ApiError("该手机号已注册");
                TakeCode("reg", c["phone"], c["ticketNo"]);
                Add("users", new JObject { ["phone"] = c["phone"], ["password"] = c["password"], ["type"] = int.Parse(c["type"] ?? "0"), ["status"] = 0, ["nickName"] = c["phone"], ["registerTime"] = Now });
                return null;
            },
            ["/api/v1.0/account/updatePwdByAccount"] = c =>
            {
                var user = Need(Items("users").FirstOrDefault(u => S(u["phone"]) == c["phone"]), "该手机号未注册");
                if (string.IsNullOrEmpty(c["newPwd"])) throw new ApiError("新密码不能为空");
                TakeCode("pwd", c["phone"], c["validateCode"]);
                user["password"] = c["newPwd"];
                return null;
            },
            ["/api/v2/user/app/cacheInfo"] = c => Public(c.User),
            ["/api/v2/user/common/public"] = c => Public(Need(Find("users", c["id"]), "用户不存在")),
            ["/api/v1.0/account/liveUserInfo"] = c =>
            {
                var u = Need(Items("users").FirstOrDefault(x => S(x["agoraUid"]) == c["uid"]), "用户不存在");
                return new JObject { ["agoraUid"] = u["agoraUid"], ["avatar"] = u["avatar"], ["name"] = Name(u), ["userId"] = u["id"], ["userType"] = u["type"] };
            },
            ["/api/v1.0/time/now"] = c => new JObject { ["timestamp"] = Now },
            ["/api/v1.0/oss/auth"] = c =>
            {
                if (string.IsNullOrEmpty(c["bucket"])) throw new ApiError("bucket不能为空");
                return new JObject
                {
                    ["accessKeyId"] = "STS." + NewId(), ["accessKeySecret"] = NewId(), ["securityToken"] = NewId() + NewId(),
                    ["expiration"] = DateTime.UtcNow.AddHours(1).ToString("yyyy-MM-ddTHH:mm:ssZ")
                };
            },
            // courses, students and lessons
            ["/api/v1.0/course/teacherList"] = c => Page(MyCourses(c).Where(k => c["status"] == null || S(k["status"]) == c["status"])
                .Select(k => With(k, new JObject { ["studentCount"] = k["studentIds"].Count().ToString() })), c),
            ["/api/v1.0/course/getStudentByCourseId"] = c => Page(Need(Find("courses", c["courseId"]), "课程不存在")["studentIds"]
                .Select(id => Public(Find("users", S(id)))), c),
            ["/api/v1.0/takeClass/getTeacherClassSchedule"] = c => Schedule(c["regionTime"], k => S(k["teacherId"]) == c["teacherId"]),
            ["/api/v1.0/takeClass/getStudentClassSchedule"] = c => new JArray(Schedule(c["classTime"], k => IsStudent(k, c.User))
                .Where(l => c["isHavingClass"] != "True" || (int)l["status"] == 1)),
            ["/api/v1.0/takeClass/getRecentClass"] = c => Schedule(null, k => S(k["teacherId"]) == S(c.User["id"]) || IsStudent(k, c.User))
                .Where(l => (int)l["status"] != 2 && (long)l["endTime"] > Now).OrderBy(l => (long)l["classTime"]).FirstOrDefault(),
            ["/api/v1.0/takeClass/getByCourseId"] = c => new JArray(Items("lessons").Where(l => S(l["courseId"]) == c["courseId"]
                && (c["status"] ?? "").Split(',').Contains(S(l["status"]))).OrderBy(l => (int)l["courseTimeIndex"])),
            ["/api/v1.0/takeClass/getPageByCourseId"] = c =>
            {
                var lessons = Items("lessons").Where(l => S(l["courseId"]) == c["courseId"] && (c["status"] == null || S(l["status"]) == c["status"]));
                return Page(c["asc"] == "false" ? lessons.OrderByDescending(l => (int)l["courseTimeIndex"]) : lessons.OrderBy(l => (int)l["courseTimeIndex"]), c);
            },
            // live class
            ["/api/v1.0/takeClass/takeClass"] = c =>
            {
                var lesson = Need(Find("lessons", c["takeClassLogId"]), "课节不存在");
                var course = Find("courses", S(lesson["courseId"]));
                if (S(course["teacherId"]) != S(c.User["id"]) && !IsStudent(course, c.User)) throw new ApiError("无权进入该课堂");
                var minutes = (int)(((long)lesson["endTime"] - (long)lesson["classTime"]) / 60000);
                return new JObject
                {
                    ["channel"] = lesson["id"], ["roomId"] = Find("users", S(course["teacherId"]))["roomId"], ["startTime"] = lesson["classTime"], ["nowTime"] = Now,
                    ["totalMinute"] = minutes, ["perMinute"] = course["perMinute"], ["courseNum"] = course["totalNum"], ["delayMinute"] = _data["delayMinute"],
                    ["allowJoinCount"] = course["allowJoinCount"], ["courseTimeIndex"] = lesson["courseTimeIndex"], ["waitMaxMinute"] = _data["waitMaxMinute"], ["liveMode"] = course["liveMode"]
                };
            },
            ["/api/v1.0/takeClass/liveHeartbeat"] = c =>
            {
                var lesson = Need(Find("lessons", c["classId"]), "课节不存在");
                if ((int)lesson["status"] != 2) lesson["status"] = 1;
                return null;
            },
            ["/api/v1.0/takeClass/takeClassEnd"] = c =>
            {
                var lesson = Need(Find("lessons", c["takeClassLogId"]), "课节不存在");
                MyCourse(c, S(lesson["courseId"]));
                lesson["status"] = 2;
                lesson["endTime"] = Now;
                return null;
            },
            ["/api/v1.0/report/publish"] = c =>
            {
                Need(Find("lessons", c["takeClassLogId"]), "课节不存在");
                Add("reports", new JObject { ["fromId"] = c.User["id"], ["takeClassLogId"] = c["takeClassLogId"], ["type"] = c["type"], ["content"] = c["content"], ["createTime"] = Now });
                return null;
            },
            ["/api/v1.0/gift/all"] = c => new JArray(Items("gifts").OrderBy(g => S(g["sortFiled"]))),
            ["/api/v1.0/gift/give"] = c =>
            {
                var gift = Need(Find("gifts", c["giftId"]), "礼物不存在");
                var teacher = Need(Find("users", c["teacherId"]), "老师不存在");
                if (((int?)c.User["monkeyCoin"] ?? 0) < (int)gift["monkeyCoin"]) throw new ApiError("小马币不足");
                c.User["monkeyCoin"] = (int)c.User["monkeyCoin"] - (int)gift["monkeyCoin"];
                teacher["monkeyCoin"] = ((int?)teacher["monkeyCoin"] ?? 0) + (int)gift["monkeyCoin"];
                return null;
            },
            // courseware and homework
            ["/api/v1.0/courseWare/list"] = c => Page(Mine(c, "courseWares").Where(w => Has(w["title"], c["Name"])).OrderByDescending(w => (long)w["createTime"]), c),
            ["/api/v1.0/courseWare/saveOrUpdate"] = c => SaveWare(c, JObject.FromObject(c.Form)),
            ["/api/v1.0/courseWare/saveBatch"] = c =>
            {
                foreach (var w in JArray.Parse(c["courseWareInfo"] ?? "[]").Children<JObject>()) SaveWare(c, w);
                return null;
            },
            ["/api/v1.0/courseWare/delete"] = c => Delete(c, "courseWares", "ids", w => MyCourses(c).Any(k => S(k["id"]) == S(w["courseId"]))),
            ["/api/v1.0/courseWork/teacherList"] = c => Page(Mine(c, "homeworks").Where(h => Has(h["title"], c["Name"])).OrderByDescending(h => (long)h["modifyTime"])
                .Select(h => With(h, new JObject
                {
                    ["teacherName"] = Name(c.User),
                    ["studentUpload"] = new JArray(h["studentUpload"].Select(u => With((JObject)u, new JObject
                        { ["studentName"] = Name(Find("users", S(u["studentId"]))), ["avatar"] = Find("users", S(u["studentId"]))?["avatar"], ["workInfoId"] = h["id"] })))
                })), c),
            ["/api/v1.0/courseWork/insertOrUpdateCourseWork"] = c =>
            {
                MyCourse(c, c["courseId"]);
                var work = Items("homeworks").FirstOrDefault(h => S(h["courseId"]) == c["courseId"] && S(h["takeClassLogId"]) == c["takeClassLogId"])
                           ?? Add("homeworks", new JObject { ["courseId"] = c["courseId"], ["takeClassLogId"] = c["takeClassLogId"], ["studentUpload"] = new JArray() });
                foreach (var key in new[] { "title", "uploadFileUrl", "detail" }) work[key] = c[key];
                work["courseTimeIndex"] = int.Parse(c["courseTimeIndex"] ?? "0");
                work["modifyTime"] = Now;
                return null;
            },
            ["/api/v1.0/courseWork/deleteById"] = c => Delete(c, "homeworks", "ids", h => MyCourses(c).Any(k => S(k["id"]) == S(h["courseId"]))),
            // comments
            ["/api/v1.0/comment/mines"] = c => Comments(c, x => S(x["fromId"]) == S(c.User["id"])),
            ["/api/v1.0/comment/toMines"] = c => Comments(c, x => S(x["toId"]) == S(c.User["id"]) && S(x["targetType"]) == c["targetType"]),
            ["/api/v1.0/comment/reply"] = c =>
            {
                if (string.IsNullOrEmpty(c["content"])) throw new ApiError("回复内容不能为空");
                var comment = ToMe(c);
                comment["replyContent"] = c["content"];
                comment["modifyTime"] = Now;
                return null;
            },
            ["/api/v1.0/comment/replyDelete"] = c =>
            {
                var comment = ToMe(c);
                if (comment["replyContent"] == null) throw new ApiError("该点评没有回复");
                comment.Remove("replyContent");
                comment["modifyTime"] = Now;
                return null;
            },
            ["/api/v1.0/comment/delete"] = c => Delete(c, "comments", "commentIds", x => S(x["fromId"]) == S(c.User["id"]) || S(x["toId"]) == S(c.User["id"])),
            ["/api/v1.0/comment/student/publish"] = c => CommentStudents(c, new[] { c["studentId"] }),
            ["/api/v1.0/comment/teacher/publishBatch"] = c => CommentStudents(c, (c["studentIds"] ?? "").Split(',')),
            ["/api/v1.0/comment/teacher/publish"] = c =>
            {
                var course = Need(Find("courses", c["courseId"]), "课程不存在");
                if (!IsStudent(course, c.User)) throw new ApiError("你不是该课程的学员");
                if (string.IsNullOrEmpty(c["content"])) throw new ApiError("点评内容不能为空");
                AddComment(c, course["teacherId"], 1, int.Parse(c["satisfyDegree"] ?? "0"));
                return null;
            },
        };

        // ---- helpers ----

        private JObject Issue(string userId)
        {
            string access = NewId(), refresh = NewId();
            var seconds = (int)_data["tokenSeconds"];
            _tokens[access] = new Token { UserId = userId, Expires = DateTime.UtcNow.AddSeconds(seconds) };
            _tokens[refresh] = new Token { UserId = userId, Refresh = true, Expires = DateTime.UtcNow.AddDays(30) };
            return new JObject { ["access_token"] = access, ["expires_in"] = seconds, ["refresh_token"] = refresh, ["token_type"] = "bearer" };
        }

        private string NewCode(string kind, Call c)
        {
            if (string.IsNullOrEmpty(c["phone"])) throw new ApiError("手机号不能为空");
            return _codes[kind + c["phone"]] = _random.Next(100000, 1000000).ToString();
        }

        private void TakeCode(string kind, string phone, string code)
        {
            string issued;
            if (!_codes.TryGetValue(kind + phone, out issued) || issued != code) throw new ApiError("验证码错误");
            _codes.Remove(kind + phone);
        }

        private JArray Schedule(string range, Func<JObject, bool> course)
        {
            long from = long.MinValue, to = long.MaxValue;
            if (range != null)
            {
                var days = range.Trim().Split(',').Select(d => DateTime.ParseExact(d.Trim(), "yyyy-MM-dd", null)).ToArray();
                from = Ms(days[0]);
                to = Ms(days[1].AddDays(1));
            }
            return new JArray(Items("lessons").Where(l => (long)l["classTime"] >= from && (long)l["classTime"] < to).OrderBy(l => (long)l["classTime"])
                .Select(l => new { l, k = Find("courses", S(l["courseId"])) }).Where(x => course(x.k))
                .Select(x => With(x.l, new JObject
                {
                    ["title"] = x.k["title"], ["subjectName"] = x.k["subjectName"], ["gradeName"] = x.k["gradeName"], ["teacherId"] = x.k["teacherId"],
                    ["courseDetail"] = x.k["detail"], ["thumbnailsImage"] = x.k["backgroundImage"]
                })));
        }

        private JObject SaveWare(Call c, JObject w)
        {
            MyCourse(c, S(w["courseId"]));
            if (string.IsNullOrEmpty(S(w["url"]))) throw new ApiError("课件地址不能为空");
            var ware = Items("courseWares").FirstOrDefault(x => S(x["courseId"]) == S(w["courseId"]) && S(x["url"]) == S(w["url"]))
                       ?? Add("courseWares", new JObject { ["courseId"] = w["courseId"], ["url"] = w["url"], ["createTime"] = Now });
            ware["takeClassLogId"] = w["takeClassLogId"];
            ware["title"] = w["title"];
            ware["courseTimeIndex"] = (int?)w["courseTimeIndex"] ?? 0;
            return null;
        }

        private JObject Comments(Call c, Func<JObject, bool> which)
        {
            var page = Page(Items("comments").Where(which).OrderByDescending(x => (long)x["createTime"]).Select(x => With(x, new JObject
            {
                ["fromName"] = Name(Find("users", S(x["fromId"]))), ["fromAvatar"] = Find("users", S(x["fromId"]))?["avatar"],
                ["toName"] = Name(Find("users", S(x["toId"]))), ["toAvatar"] = Find("users", S(x["toId"]))?["avatar"],
                ["targetName"] = Find("courses", S(x["courseId"]))?["title"], ["replyContent"] = x["replyContent"] ?? ""
            })), c);
            return new JObject { ["success"] = true, ["reason"] = "成功", ["datas"] = page["records"], ["total"] = page["total"] };
        }

        private JObject ToMe(Call c) =>
            Need(Items("comments").FirstOrDefault(x => S(x["id"]) == c["commentId"] && S(x["toId"]) == S(c.User["id"])), "点评不存在");

        private JToken CommentStudents(Call c, string[] studentIds)
        {
            var course = MyCourse(c, c["courseId"]);
            if (string.IsNullOrEmpty(c["content"])) throw new ApiError("点评内容不能为空");
            if (studentIds.Any(id => !course["studentIds"].Any(s => S(s) == id))) throw new ApiError("学员不在该课程中");
            foreach (var id in studentIds) AddComment(c, id, 3, 0);
            return null;
        }

        private void AddComment(Call c, JToken toId, int targetType, int satisfyDegree) =>
            Add("comments", new JObject
            {
                ["fromId"] = c.User["id"], ["toId"] = toId, ["courseId"] = c["courseId"], ["targetType"] = targetType, ["content"] = c["content"],
                ["satisfyDegree"] = satisfyDegree, ["createTime"] = Now, ["modifyTime"] = Now
            });

        private JToken Delete(Call c, string list, string idsField, Func<JObject, bool> allowed)
        {
            var ids = (c[idsField] ?? "").Split(',');
            var gone = Items(list).Where(x => ids.Contains(S(x["id"])) && allowed(x)).ToList();
            if (gone.Count == 0) throw new ApiError("数据不存在");
            gone.ForEach(x => x.Remove());
            return null;
        }

        private IEnumerable<JObject> MyCourses(Call c) => Items("courses").Where(k => S(k["teacherId"]) == S(c.User["id"]));

        private JObject MyCourse(Call c, string courseId) => Need(MyCourses(c).FirstOrDefault(k => S(k["id"]) == courseId), "课程不存在");

        /// <summary>Items of the user's courses, of one course when courseId is posted.</summary>
        private IEnumerable<JObject> Mine(Call c, string list) =>
            Items(list).Where(x => MyCourses(c).Any(k => S(k["id"]) == S(x["courseId"])) && (c["courseId"] == null || S(x["courseId"]) == c["courseId"]));

        private static bool IsStudent(JObject course, JObject user) => course["studentIds"].Any(s => S(s) == S(user["id"]));

        private static JToken Page(IEnumerable<JObject> items, Call c)
        {
            var all = items.ToList();
            var size = int.Parse(c["pageSize"] ?? Math.Max(all.Count, 1).ToString());
            var page = int.Parse(c["pageNo"] ?? c["page"] ?? "1");
            return new JObject { ["records"] = new JArray(all.Skip((page - 1) * size).Take(size)), ["total"] = all.Count };
        }

        private static JObject Public(JObject user)
        {
            var copy = (JObject)user.DeepClone();
            copy.Remove("password");
            return copy;
        }

        private static JObject With(JObject item, JObject extra)
        {
            var copy = (JObject)item.DeepClone();
            foreach (var p in extra.Properties()) copy[p.Name] = p.Value;
            return copy;
        }

        private JObject Add(string list, JObject item)
        {
            item["id"] = item["id"] ?? NewId();
            ((JArray)_data[list]).Add(item);
            return item;
        }

        private IEnumerable<JObject> Items(string list) => _data[list].Children<JObject>();

        private JObject Find(string list, string id) => Items(list).FirstOrDefault(x => S(x["id"]) == id);

        private static JObject Need(JObject item, string reason) => item ?? throw new ApiError(reason);

        private static bool Has(JToken text, string part) => string.IsNullOrEmpty(part) || (S(text) ?? "").Contains(part);

        private static JToken Name(JObject user) => user?["nickName"] ?? user?["realName"];

        private static string S(JToken token) => token == null || token.Type == JTokenType.Null ? null : token.ToString();

        private static string NewId() => Guid.NewGuid().ToString("N");

        private static long Now => Ms(DateTime.UtcNow);

        private static long Ms(DateTime time) => (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;

        private static Dictionary<string, string> ReadForm(HttpListenerRequest request)
        {
            var form = new Dictionary<string, string>();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                foreach (var pair in reader.ReadToEnd().Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)))
                    form[WebUtility.UrlDecode(pair[0])] = pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "";
            return form;
        }

        private class Call
        {
            public Dictionary<string, string> Form;
            public JObject User;
            public string this[string key] => Form.TryGetValue(key, out var value) ? value : null;
        }

        private class Token
        {
            public string UserId;
            public bool Refresh;
            public DateTime Expires;
        }

        private class ApiError : Exception
        {
            public ApiError(string reason, string code = "10400", int status = 200) : base(reason)
            {
                Code = code;
                Status = status;
            }

            public string Code { get; }
            public int Status { get; }
        }
    }
}
