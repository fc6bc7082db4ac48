/*
 * Small tables of named text rows that keep the order in which names first appear, read from and
 * written to "name=content" text files. SimpleCfgFile remembers its path so Flush can rewrite it,
 * and ExactChanges reduces a table to the rows that differ from a baseline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FRCommonClass.LittleDB
{
    // Ordered rows name -> content, stored as UTF-8 "name=content" lines.
    public class DbBase
    {
        List<string> names = new List<string>();
        Dictionary<string, string> rows = new Dictionary<string, string>();

        public List<string> Names { get { return names; } }

        public string this[string name]
        {
            get { string content; rows.TryGetValue(name, out content); return content; }
            // A new name is appended to Names; an existing one keeps its place.
            set { if (!rows.ContainsKey(name)) names.Add(name); rows[name] = value; }
        }

        public bool Contains(string name) { return rows.ContainsKey(name); }

        public void OverWriteJustCnt(DbBase other)
        {
            foreach (string name in other.names) this[name] = other[name];
        }

        public DbBase MakeACopy()
        {
            // MemberwiseClone keeps the subclass type and its other fields; the fresh list and
            // dictionary stop the copy from sharing rows with the original.
            DbBase copy = (DbBase)MemberwiseClone();
            copy.names = new List<string>(); copy.rows = new Dictionary<string, string>();
            copy.OverWriteJustCnt(this);
            return copy;
        }

        protected void Read(string path)
        {
            foreach (string line in File.ReadAllLines(path))
            {
                int i = line.IndexOf('=');
                // Both sides are trimmed and only the first '=' splits, so " a = b=c " stores
                // "b=c" under "a"; lines without '=' are skipped.
                if (i >= 0) this[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
            }
        }

        protected void Write(string path)
        {
            File.WriteAllLines(path, names.Select(name => name + "=" + rows[name]));
        }
    }

    public class SimpleCfgFile : DbBase
    {
        public string FilePath { get; set; }
        public bool BEncrypt { get; set; }

        public bool Open(string path, bool bEncrypt)
        {
            FilePath = path; BEncrypt = bEncrypt;
            // A failed read returns false but leaves FilePath set, so Flush can still write the
            // file.
            try { Read(path); return true; }
            catch (Exception) { return false; }
        }

        public void OverWriteJustCnt(string path, bool bEncrypt) { Read(path); }

        public new SimpleCfgFile MakeACopy() { return (SimpleCfgFile)base.MakeACopy(); }

        // The rows of now that baseline lacks or holds with other content.
        public static SimpleCfgFile ExactChanges(SimpleCfgFile baseline, SimpleCfgFile now)
        {
            SimpleCfgFile changes = new SimpleCfgFile();
            foreach (string name in now.Names)
                if (baseline[name] != now[name]) changes[name] = now[name];
            return changes;
        }

        public void Flush() { Write(FilePath); }
    }

    public interface IConfigBase
    {
        DbBase MakeACopy();
    }

    public class ConfigFile : DbBase, IConfigBase
    {
        public void Open(string path, bool bEncrypt) { Read(path); }
        public void Save(string path, bool bEncrypt) { Write(path); }
        public string ModulePath { get { return this["ModulePath"] ?? ""; } }
    }

    public static class ConfigFileManager
    {
        public static IConfigBase Current, Backup, Backup2;
    }
}
