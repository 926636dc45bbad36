// Stand-in for the project's PHP server endpoint (xyz.endpoint): one table of its data, a text file with one row a line.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TalsaroStandIn
{
    // A file NAME.txt in the data folder: a '#' comment line with the column names, then one row a line, fields
    // separated by '*' (no field can hold a '*': the client splits its requests on it). Read on each request.
    sealed class Table
    {
        public static readonly Dictionary<string, string> Columns = new Dictionary<string, string>
        {
            { "accounts", "id*name*password*status*email*fullname" },
            { "pupils", "id*ownerid*name*password" },
            { "groups", "id*ownerid*name*scenes*sceneeditor*deviceeditor" },
            { "devices", "id*ownerid*name*category*date" },
            { "scenes", "id*ownerid*name*date" },
            { "progress", "pupilid*sceneid*challenge*lasttry*tries*level" },
        };

        readonly string path;
        readonly string name;
        public readonly List<string[]> Rows = new List<string[]>();

        public Table(string folder, string name)
        {
            this.name = name;
            path = Path.Combine(folder, name + ".txt");
            int count = Columns[name].Split('*').Length;
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }
                    string[] row = line.Split('*');
                    System.Array.Resize(ref row, count);
                    for (int i = 0; i < count; i++)
                    {
                        row[i] = row[i] ?? "";
                    }
                    Rows.Add(row);
                }
            }
        }

        public string[] Find(System.Predicate<string[]> match)
        {
            return Rows.Find(match);
        }

        public string NextId()
        {
            int max = 0;
            foreach (string[] row in Rows)
            {
                int id;
                if (int.TryParse(row[0], out id) && id > max)
                {
                    max = id;
                }
            }
            return (max + 1).ToString();
        }

        public void Save()
        {
            StringBuilder s = new StringBuilder();
            s.Append("# ").Append(name).Append(" of the stand-in for the project's PHP server endpoint: ").Append(Columns[name]).Append('\n');
            foreach (string[] row in Rows)
            {
                s.Append(string.Join("*", row)).Append('\n');
            }
            File.WriteAllText(path, s.ToString(), new UTF8Encoding(false));
        }
    }
}
