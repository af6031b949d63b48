// スタンドイン: System.Management（Mono の WMI は NotImplementedException を投げる）。
// Windows 以外のビルドで RensaTra が参照し、exe の隣から読み込まれる。答えるのは RensaTra の
// 問い合わせ "SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = <id>" だけで、/proc から読む。
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _queryString;

        public ManagementObjectSearcher(string queryString)
        {
            _queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var objects = new List<ManagementObject>();
            Match match = Regex.Match(_queryString, @"^\s*SELECT\s+ParentProcessId\s+FROM\s+Win32_Process\s+WHERE\s+ProcessId\s*=\s*(\d+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                // In this stub, any other query throws NotSupportedException, while
                // System.Management passes any WQL query to WMI.
                throw new NotSupportedException("System.Management スタンドイン: 未対応の問い合わせ: " + _queryString);
            }

            string statPath = "/proc/" + match.Groups[1].Value + "/stat";
            if (File.Exists(statPath))
            {
                // /proc/<pid>/stat: "pid (comm) state ppid ..."。comm に空白や括弧があり得るので最後の ')' から読む
                string stat = File.ReadAllText(statPath);
                string[] fields = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ');
                objects.Add(new ManagementObject("ParentProcessId", uint.Parse(fields[1])));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            _objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return _objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObject
    {
        private readonly string _propertyName;
        private readonly object _value;

        internal ManagementObject(string propertyName, object value)
        {
            _propertyName = propertyName;
            _value = value;
        }

        public object this[string propertyName]
        {
            get
            {
                // In this stub, any name other than ParentProcessId throws ArgumentException,
                // whereas System.Management throws ManagementException for an unknown property.
                if (!string.Equals(propertyName, _propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("System.Management スタンドイン: 未対応のプロパティ: " + propertyName);
                }
                return _value;
            }
        }
    }
}
