// Stand-in for the app's web service (the real service can't be had here); serves on 127.0.0.1 only.
//
// The in-memory state of one running instance (users, tokens, records, uploaded files); every
// access holds _gate, so requests may arrive on any thread.
using System.Globalization;

namespace WebService
{
    internal sealed class Reply
    {
        public int Code;
        public string Message;
        public object Content;
    }

    internal sealed class ServiceState
    {
        private static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd H:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy/MM/dd HH:mm:ss", "yyyy/MM/dd",
        };

        private readonly object _gate = new object();
        private readonly List<User> _users = new List<User>();
        private readonly Dictionary<string, User> _usersByName = new Dictionary<string, User>(StringComparer.Ordinal);
        private readonly Dictionary<string, User> _usersByToken = new Dictionary<string, User>(StringComparer.Ordinal);
        private readonly string _fileFolder = Path.Combine(Path.GetTempPath(), "webservice-standin-" + Guid.NewGuid().ToString("N"));

        private sealed class User
        {
            public string Uid;
            public string UserName;
            public Dictionary<string, string> Profile;
            public List<(DateTime Date, int Nums, int Time, int Calorie)> Records = new();
        }

        public static Reply Ok(object content = null)
        {
            return new Reply { Code = 200, Message = "success", Content = content };
        }

        public static Reply Fail(int code, string message)
        {
            return new Reply { Code = code, Message = message };
        }

        public Reply Register(string userName, string verificationCode)
        {
            if (userName.Length == 0 || verificationCode.Length == 0)
            {
                return Fail(40001, "username and verificationCode are required");
            }
            lock (_gate)
            {
                if (_usersByName.ContainsKey(userName))
                {
                    return Fail(40003, "user name already taken");
                }
                var user = new User
                {
                    Uid = (_users.Count + 1).ToString(CultureInfo.InvariantCulture),
                    UserName = userName,
                    Profile = new Dictionary<string, string>
                    {
                        ["img"] = "", ["sex"] = "", ["name"] = userName, ["weight"] = "", ["age"] = "", ["height"] = "",
                    },
                };
                _users.Add(user);
                _usersByName[userName] = user;
                return Ok(NewToken(user));
            }
        }

        public Reply Login(string userName, string verificationCode)
        {
            if (userName.Length == 0 || verificationCode.Length == 0)
            {
                return Fail(40001, "username and verificationCode are required");
            }
            lock (_gate)
            {
                return _usersByName.TryGetValue(userName, out var user) ? Ok(NewToken(user)) : Fail(40004, "unknown user");
            }
        }

        public bool IsKnownToken(string token)
        {
            lock (_gate)
            {
                return _usersByToken.ContainsKey(token);
            }
        }

        public Reply GetInfo(string token)
        {
            return WithUser(token, user =>
            {
                var p = user.Profile;
                return Ok(new { img = p["img"], sex = p["sex"], name = p["name"], weight = p["weight"], age = p["age"], height = p["height"] });
            });
        }

        public Reply Update(string token, Dictionary<string, string> fields)
        {
            return WithUser(token, user =>
            {
                foreach (var pair in fields)
                {
                    user.Profile[pair.Key] = pair.Value;
                }
                return Ok();
            });
        }

        public Reply SaveRecord(string token, string calorie, string time, string nums, string date)
        {
            return WithUser(token, user =>
            {
                if (calorie.Length == 0 || time.Length == 0 || nums.Length == 0 || date.Length == 0)
                {
                    return Fail(40001, "calorie, time, nums and date are required");
                }
                if (!int.TryParse(calorie, NumberStyles.Integer, CultureInfo.InvariantCulture, out var calorieValue)
                    || !int.TryParse(time, NumberStyles.Integer, CultureInfo.InvariantCulture, out var timeValue)
                    || !int.TryParse(nums, NumberStyles.Integer, CultureInfo.InvariantCulture, out var numsValue)
                    || !TryParseDate(date, out var dateValue))
                {
                    return Fail(40002, "calorie, time and nums must be integers and date a date");
                }
                user.Records.Add((dateValue, numsValue, timeValue, calorieValue));
                return Ok();
            });
        }

        public Reply ListRecords(string token, string beginDate, string endDate)
        {
            return WithUser(token, user =>
            {
                if (!TryParseRange(beginDate, endDate, out var begin, out var end))
                {
                    return Fail(40002, "beginDate and endDate must be dates");
                }
                var records = user.Records.Where(r => r.Date >= begin && r.Date <= end).ToList();
                var days = records.GroupBy(r => r.Date.Date).OrderBy(g => g.Key)
                    .Select(g => new { date = g.Key, nums = g.Sum(r => r.Nums) }).ToArray();
                return Ok(new
                {
                    totalNums = records.Sum(r => r.Nums),
                    totalTime = records.Sum(r => r.Time),
                    totalCalorie = records.Sum(r => r.Calorie),
                    list = days,
                });
            });
        }

        public Reply RankList(string token, string beginDate, string endDate)
        {
            return WithUser(token, _ =>
            {
                if (!TryParseRange(beginDate, endDate, out var begin, out var end))
                {
                    return Fail(40002, "beginDate and endDate must be dates");
                }
                var ranked = _users
                    .Select(u => (User: u, Records: u.Records.Where(r => r.Date >= begin && r.Date <= end).ToList()))
                    .Where(x => x.Records.Count > 0)
                    .OrderByDescending(x => x.Records.Sum(r => r.Nums))
                    .ToList();
                var list = ranked.Select((x, i) => new
                {
                    no = i + 1,
                    username = x.User.Profile["name"].Length > 0 ? x.User.Profile["name"] : x.User.UserName,
                    img = x.User.Profile["img"],
                    nums = x.Records.Sum(r => r.Nums),
                    calorie = x.Records.Sum(r => r.Calorie),
                }).ToArray();
                return Ok(new { list });
            });
        }

        public Reply StoreFile(string token, byte[] bytes, string baseUrl)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return Fail(40001, "a non-empty multipart part named \"file\" is required");
            }
            var name = Guid.NewGuid().ToString("N") + ".png";
            return WithUser(token, _ =>
            {
                Directory.CreateDirectory(_fileFolder);
                File.WriteAllBytes(Path.Combine(_fileFolder, name), bytes);
                return Ok(new { name, url = baseUrl + "/files/" + name });
            });
        }

        /// <summary>The stored file's path, or null when there is none of that name.</summary>
        public string FilePath(string name)
        {
            var path = Path.Combine(_fileFolder, Path.GetFileName(name));
            return File.Exists(path) ? path : null;
        }

        public void DeleteFiles()
        {
            lock (_gate)
            {
                try
                {
                    if (Directory.Exists(_fileFolder))
                    {
                        Directory.Delete(_fileFolder, true);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        // Called with _gate held. Earlier tokens of the user stay valid.
        private object NewToken(User user)
        {
            var token = Guid.NewGuid().ToString("N");
            _usersByToken[token] = user;
            return new { loginToken = token, uid = user.Uid };
        }

        // Runs body under _gate for the token's user; an unknown token gives 40100.
        private Reply WithUser(string token, Func<User, Reply> body)
        {
            lock (_gate)
            {
                return _usersByToken.TryGetValue(token, out var user) ? body(user) : Fail(40100, "missing or invalid Bearer token");
            }
        }

        // An empty bound is open; both empty means every record.
        private static bool TryParseRange(string beginDate, string endDate, out DateTime begin, out DateTime end)
        {
            begin = DateTime.MinValue;
            end = DateTime.MaxValue;
            return (beginDate.Trim().Length == 0 || TryParseDate(beginDate, out begin))
                && (endDate.Trim().Length == 0 || TryParseDate(endDate, out end));
        }

        // Runs of white space are collapsed first, so "yyyy-MM-dd  HH:mm:ss" (two spaces) parses too.
        private static bool TryParseDate(string text, out DateTime value)
        {
            var collapsed = string.Join(" ", text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            return DateTime.TryParseExact(collapsed, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                || DateTime.TryParse(collapsed, CultureInfo.InvariantCulture, DateTimeStyles.None, out value);
        }
    }
}
