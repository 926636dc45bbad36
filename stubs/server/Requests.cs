// Stand-in for the project's PHP server endpoint (xyz.endpoint): the request kinds the client code sends, and their answers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace TalsaroStandIn
{
    // The body of one answer and its content type.
    public sealed class Answer
    {
        public string ContentType;
        public byte[] Body;

        // An enciphered text, '!' + blocks + '?' (every reader but B/b, Z).
        public static Answer Text(string plain)
        {
            return new Answer { ContentType = "text/html; charset=iso-8859-1", Body = Encoding.Latin1.GetBytes(Cipher.Envelope(plain)) };
        }

        // A plain text (the device list, xyz.deviceslistiscrypted = false).
        public static Answer Plain(string text)
        {
            return new Answer { ContentType = "text/html; charset=iso-8859-1", Body = Encoding.Latin1.GetBytes(text) };
        }

        // Raw bytes (Z, read into xyz.data19).
        public static Answer Binary(byte[] data)
        {
            return new Answer { ContentType = "application/octet-stream", Body = data };
        }
    }

    sealed class Requests
    {
        const string Ok = "*OKI";
        const string Fail = "*NOK";
        readonly string folder;

        public Requests(string folder)
        {
            this.folder = folder;
        }

        // PLAIN is the deciphered request, KIND*FIELD*FIELD...; ICON and BINDATA are the other parts of a multipart POST.
        public Answer Handle(string plain, string icon, byte[] bindata)
        {
            string[] f = plain.Split('*');
            switch (f[0])
            {
                case "u": return SignIn(f);
                case "H": return Answer.Text("*NO6");   // session and licence check: always "licence out of date"
                case "h": return Answer.Text(Ok);
                case "O": return PupilSignIn(f);
                case "3": return GroupRights(f);
                case "T": return PupilList(At(f, 1), "");
                case "5": return PupilList(At(f, 1), At(f, 2));
                case "t": return AddPupil(f);
                case "Q": return EditPupil(f);
                case "q": return DeleteRow("pupils", f);
                case "4": return DeleteAllPupils(f);
                case "6": return GroupList(f);
                case "7": return AddGroup(f);
                case "8": return EditGroup(f);
                case "9": return DeleteRow("groups", f);
                case "b": return DeviceList(f, true);
                case "B": return DeviceList(f, false);
                case "Z": return LoadDevice(f);
                case "z": return SaveDevice(f, icon, bindata);
                case "0": return DeleteDevice(f);
                case "V": return SceneList(f);
                case "2": return ImportScene(f);
            }
            return Answer.Text(Fail);
        }

        static string At(string[] f, int i)
        {
            return i < f.Length ? f[i] : "";
        }

        // False when a value holds a character that the answer formats or the table files cannot carry.
        static bool Clean(string bad, params string[] values)
        {
            foreach (string v in values)
            {
                if (v.IndexOfAny(("\r\n" + bad).ToCharArray()) >= 0)
                {
                    return false;
                }
            }
            return true;
        }

        static string Now()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        Table Open(string name)
        {
            return new Table(folder, name);
        }

        bool AccountExists(string id)
        {
            return id.Length > 0 && Open("accounts").Find(r => r[0] == id) != null;
        }

        // A file of binary data (or an icon) next to the tables: TABLE/ID.EXTENSION.
        string Blob(string table, string id, string extension)
        {
            return Path.Combine(folder, table, id + extension);
        }

        // u*NAME*EMAIL*PASSWORD (login.cs:285) -> *OKI*ID*NAME*STATUS*EMAIL*FULLNAME, read by login.cs:204-237.
        Answer SignIn(string[] f)
        {
            string[] a = Open("accounts").Find(r => r[1] == At(f, 1) && r[2] == At(f, 3) && r[1].Length > 0);
            if (a == null)
            {
                return Answer.Text(Fail);
            }
            return Answer.Text("*OKI*" + a[0] + "*" + a[1] + "*" + a[3] + "*" + a[4] + "*" + a[5]);
        }

        // O*OWNERID*PUPILNAME*PASSWORD (talsaromainmenu.cs:128) -> *OKI*PUPILID.
        Answer PupilSignIn(string[] f)
        {
            string[] p = Open("pupils").Find(r => r[1] == At(f, 1) && r[2] == At(f, 2) && r[3] == At(f, 3));
            return Answer.Text(p == null ? Fail : "*OKI*" + p[0]);
        }

        // 3*OWNERID*GROUPNAME (talsaromainmenu.cs:170) -> *OKI$SCENES$SCENEEDITOR$DEVICEEDITOR.
        Answer GroupRights(string[] f)
        {
            string[] g = Open("groups").Find(r => r[1] == At(f, 1) && r[2] == At(f, 2));
            return Answer.Text(g == null ? Fail : "*OKI$" + g[3] + "$" + g[4] + "$" + g[5]);
        }

        // T*OWNERID, 5*OWNERID*FILTER (mainscript.cs:960, 976) -> *OKI* + rows ID^NAME^PASSWORD^ID^^^ joined by '§', each
        // pupil's row followed by its challenge rows ^^SCENEID^CHALLENGE^LASTTRY^TRIES^LEVEL (mainscript.cs:360-387).
        Answer PupilList(string owner, string filter)
        {
            List<string> rows = new List<string>();
            Table progress = Open("progress");
            foreach (string[] p in Open("pupils").Rows)
            {
                if (p[1] == owner && p[2].IndexOf(filter, System.StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    rows.Add(p[0] + "^" + p[2] + "^" + p[3] + "^" + p[0] + "^^^");
                    foreach (string[] c in progress.Rows)
                    {
                        if (c[0] == p[0])
                        {
                            rows.Add("^^" + string.Join("^", c, 1, 5));
                        }
                    }
                }
            }
            return Answer.Text("*OKI*" + string.Join("§", rows));
        }

        // t*OWNERID*NAME*PASSWORD (mainscript.cs:1008) -> *OKI; *NOK for an unknown owner or a name the owner already has.
        Answer AddPupil(string[] f)
        {
            Table pupils = Open("pupils");
            string owner = At(f, 1), name = At(f, 2), password = At(f, 3);
            if (name.Length == 0 || !Clean("^§", name, password) || !AccountExists(owner) || pupils.Find(r => r[1] == owner && r[2] == name) != null)
            {
                return Answer.Text(Fail);
            }
            pupils.Rows.Add(new[] { pupils.NextId(), owner, name, password });
            pupils.Save();
            return Answer.Text(Ok);
        }

        // Q*PUPILID*NAME*PASSWORD (mainscript.cs:1027) -> *OKI.
        Answer EditPupil(string[] f)
        {
            Table pupils = Open("pupils");
            string[] p = pupils.Find(r => r[0] == At(f, 1));
            string name = At(f, 2), password = At(f, 3);
            if (p == null || name.Length == 0 || !Clean("^§", name, password) || pupils.Find(r => r[1] == p[1] && r[2] == name && r != p) != null)
            {
                return Answer.Text(Fail);
            }
            p[2] = name;
            p[3] = password;
            pupils.Save();
            return Answer.Text(Ok);
        }

        // q*PUPILID (mainscript.cs:1041) and 9*GROUPID (mainscriptgrps.cs:752): the row of TABLE with that id -> *OKI.
        Answer DeleteRow(string table, string[] f)
        {
            Table t = Open(table);
            if (t.Rows.RemoveAll(r => r[0] == At(f, 1)) == 0)
            {
                return Answer.Text(Fail);
            }
            t.Save();
            if (table == "pupils")
            {
                DropProgress(t);
            }
            return Answer.Text(Ok);
        }

        // 4*OWNERID (mainscript.cs:1056) -> *OKI.
        Answer DeleteAllPupils(string[] f)
        {
            Table pupils = Open("pupils");
            pupils.Rows.RemoveAll(r => r[1] == At(f, 1));
            pupils.Save();
            DropProgress(pupils);
            return Answer.Text(Ok);
        }

        // the challenge progress of the pupils that are gone goes with them (a new pupil may take a deleted one's id)
        void DropProgress(Table pupils)
        {
            Table progress = Open("progress");
            progress.Rows.RemoveAll(c => pupils.Find(p => p[0] == c[0]) == null);
            progress.Save();
        }

        // 6*OWNERID (mainscriptgrps.cs:702) -> *OKI* + rows ID^NAME^SCENES^SCENEEDITOR^DEVICEEDITOR joined by '§'.
        Answer GroupList(string[] f)
        {
            List<string> rows = new List<string>();
            foreach (string[] g in Open("groups").Rows)
            {
                if (g[1] == At(f, 1))
                {
                    rows.Add(g[0] + "^" + g[2] + "^" + g[3] + "^" + g[4] + "^" + g[5]);
                }
            }
            return Answer.Text("*OKI*" + string.Join("§", rows));
        }

        // 7*OWNERID*NAME*SCENES*0/1*0/1 (mainscriptgrps.cs:729) -> *OKI.
        Answer AddGroup(string[] f)
        {
            Table groups = Open("groups");
            string owner = At(f, 1), name = At(f, 2);
            if (name.Length == 0 || !Clean("^§$", name, At(f, 3)) || !AccountExists(owner) || groups.Find(r => r[1] == owner && r[2] == name) != null)
            {
                return Answer.Text(Fail);
            }
            groups.Rows.Add(new[] { groups.NextId(), owner, name, At(f, 3), At(f, 4), At(f, 5) });
            groups.Save();
            return Answer.Text(Ok);
        }

        // 8*GROUPID*NAME*SCENES*0/1*0/1 (mainscriptgrps.cs:740) -> *OKI.
        Answer EditGroup(string[] f)
        {
            Table groups = Open("groups");
            string[] g = groups.Find(r => r[0] == At(f, 1));
            string name = At(f, 2);
            if (g == null || name.Length == 0 || !Clean("^§$", name, At(f, 3)) || groups.Find(r => r[1] == g[1] && r[2] == name && r != g) != null)
            {
                return Answer.Text(Fail);
            }
            g[2] = name;
            g[3] = At(f, 3);
            g[4] = At(f, 4);
            g[5] = At(f, 5);
            groups.Save();
            return Answer.Text(Ok);
        }

        // b*USERID (own and global devices; global = owner 0), B*USERID (own only) (xyz.getdeviceslist) -> PLAIN
        // *OKI* + entries NAME%DATE%OWNERID%ID%CATEGORY%ICON joined by ';' (talsarodeviceeditor.toddfilelist, misystems.doload).
        Answer DeviceList(string[] f, bool global)
        {
            List<string> entries = new List<string>();
            foreach (string[] d in Open("devices").Rows)
            {
                if (d[1] == At(f, 1) || (global && d[1] == "0"))
                {
                    string icon = Blob("devices", d[0], ".icon");
                    entries.Add(d[2] + "%" + d[4] + "%" + d[1] + "%" + d[0] + "%" + d[3] + "%" + (File.Exists(icon) ? File.ReadAllText(icon) : ""));
                }
            }
            return Answer.Plain("*OKI*" + string.Join(";", entries));
        }

        // The user's device of that name, else a global one; a listed name may carry a description after a tab.
        static string[] FindDevice(Table devices, string owner, string name)
        {
            System.Predicate<string[]> named = r => r[2].Split('\t')[0] == name;
            return devices.Find(r => r[1] == owner && named(r)) ?? devices.Find(r => r[1] == "0" && named(r));
        }

        // Z*USERID*NAME (talsarodeviceeditor.cs:886, misystems.spawn) -> the raw bytes stored by z; *NOK enciphered if none.
        Answer LoadDevice(string[] f)
        {
            string[] d = FindDevice(Open("devices"), At(f, 1), At(f, 2));
            string bin = d == null ? null : Blob("devices", d[0], ".bin");
            if (bin == null || !File.Exists(bin))
            {
                return Answer.Text(Fail);
            }
            return Answer.Binary(File.ReadAllBytes(bin));
        }

        // multipart datas = z*NAME*CATEGORY*USERID, icon, bindata (talsarodeviceeditor.cs:963) -> *OKI; the user's device
        // of the same name is replaced.
        Answer SaveDevice(string[] f, string icon, byte[] bindata)
        {
            Table devices = Open("devices");
            string name = At(f, 1), category = At(f, 2), owner = At(f, 3);
            if (bindata == null || name.Length == 0 || !Clean(";%", name, category, icon) || !AccountExists(owner))
            {
                return Answer.Text(Fail);
            }
            string[] d = devices.Find(r => r[1] == owner && r[2] == name);
            if (d == null)
            {
                d = new[] { devices.NextId(), owner, name, "", "" };
                devices.Rows.Add(d);
            }
            d[3] = category;
            d[4] = Now();
            Directory.CreateDirectory(Path.Combine(folder, "devices"));
            File.WriteAllBytes(Blob("devices", d[0], ".bin"), bindata);
            File.WriteAllText(Blob("devices", d[0], ".icon"), icon);
            devices.Save();
            return Answer.Text(Ok);
        }

        // 0*DEVICEID (talsarodeviceeditor.cs:300) -> *OKI.
        Answer DeleteDevice(string[] f)
        {
            Table devices = Open("devices");
            string id = At(f, 1);
            if (devices.Rows.RemoveAll(r => r[0] == id) == 0)
            {
                return Answer.Text(Fail);
            }
            devices.Save();
            File.Delete(Blob("devices", id, ".bin"));
            File.Delete(Blob("devices", id, ".icon"));
            return Answer.Text(Ok);
        }

        // V*USERID (setup.cs:50) -> *OKI* + entries NAME%DATE%SIZE%ID%STYPE%ISRATED%RATINGRESULT%RATINGSCORE%RATINGVOTES joined by ';'.
        Answer SceneList(string[] f)
        {
            List<string> entries = new List<string>();
            foreach (string[] s in Open("scenes").Rows)
            {
                if (s[1] == At(f, 1))
                {
                    string bin = Blob("scenes", s[0], ".bin");
                    long size = File.Exists(bin) ? new FileInfo(bin).Length : 0;
                    entries.Add(s[2] + "%" + s[3] + "%" + size + "%" + s[0] + "%0%0%0%0%0");
                }
            }
            return Answer.Text("*OKI*" + string.Join(";", entries));
        }

        // 2*USERID*SCENEID (setup.cs:61; the share code is CryptString(SCENEID)) -> *OKI*NEWSCENEID: a copy for the user.
        Answer ImportScene(string[] f)
        {
            Table scenes = Open("scenes");
            string[] s = scenes.Find(r => r[0] == At(f, 2));
            if (s == null || !AccountExists(At(f, 1)))
            {
                return Answer.Text(Fail);
            }
            string id = scenes.NextId();
            scenes.Rows.Add(new[] { id, At(f, 1), s[2], Now() });
            string bin = Blob("scenes", s[0], ".bin");
            if (File.Exists(bin))
            {
                Directory.CreateDirectory(Path.Combine(folder, "scenes"));
                File.Copy(bin, Blob("scenes", id, ".bin"), true);
            }
            scenes.Save();
            return Answer.Text("*OKI*" + id);
        }
    }
}
