/*
 * Singleton store of typed settings saved as INI-like text files. GameData maps file names to
 * DataFile objects, each holding named DataGroup sections of typed DataType values. The set
 * overloads create the file and group on demand; the get overloads look them up directly and cast.
 * A written file has "[group]" headers followed by "x_name=value" lines, where the prefix letter
 * gives the type. Loading only fills entries that already exist, so values must be registered with
 * set before loadFile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

public class GameData
{
    /// <summary>
    /// One named value. toString produces its whole file line and fromString parses the text after
    /// '='.
    /// </summary>
    public abstract class DataType
    {
        public string m_name;

        public abstract string toString();
        public abstract void fromString(string value);
    }

    public class StringData : DataType
    {
        public string m_value;

        public StringData(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        public override string toString()
        {
            // For example, name lang with value fr writes "s_lang=fr" followed by CRLF.
            return ("s_" + m_name + "=" + m_value + "\r\n");
        }

        public override void fromString(string value)
        {
            m_value = value;
        }
    }

    public class FloatData : DataType
    {
        public float m_value;

        public FloatData(string name, float value)
        {
            m_name = name;
            m_value = value;
        }

        public override string toString()
        {
            // The invariant culture keeps the decimal point fixed across locales, so 0.5 is
            // written and read as 0.5 rather than 0,5.
            return ("f_" + m_name + "=" + m_value.ToString(CultureInfo.InvariantCulture) + "\r\n");
        }

        public override void fromString(string value)
        {
            // float.Parse throws on malformed text; DataFile.load catches it and stops reading the
            // file at that line.
            m_value = float.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    public class IntData : DataType
    {
        public int m_value;

        public IntData(string name, int value)
        {
            m_name = name;
            m_value = value;
        }

        public override string toString()
        {
            return ("i_" + m_name + "=" + m_value + "\r\n");
        }

        public override void fromString(string value)
        {
            m_value = int.Parse(value);
        }
    }

    public class BoolData : DataType
    {
        public bool m_value;

        public BoolData(string name, bool value)
        {
            m_name = name;
            m_value = value;
        }

        public override string toString()
        {
            // A bool writes as True or False, which bool.Parse reads back case-insensitively.
            return ("b_" + m_name + "=" + m_value + "\r\n");
        }

        public override void fromString(string value)
        {
            m_value = bool.Parse(value);
        }
    }

    public class IntListData : DataType
    {
        public List<int> m_value;

        public IntListData(string name, List<int> value)
        {
            m_name = name;
            m_value = value;
        }

        public override string toString()
        {
            // For [3, 7], the loop builds "l_n=3, 7, " and Remove drops the trailing ", ". An
            // empty list writes "l_n=" and reloads as an empty list.
            string result = "l_" + m_name + "=";

            if (m_value.Count > 0)
            {
                for (int i = 0; i < m_value.Count; i++)
                {
                    result += m_value[i] + ", ";
                }

                result = result.Remove(result.Length - 2);
            }

            return (result + "\r\n");
        }

        public override void fromString(string value)
        {
            if (value.Length > 0)
            {
                // Splitting "3, 7" gives "3" and " 7"; int.Parse accepts the leading space.
                // Entries that fail to parse are logged and skipped, so the list can come back
                // shorter. A new list replaces the old one.
                string[] values = value.Split(',');
                m_value = new List<int>(values.Length);

                for (int i = 0; i < values.Length; i++)
                {
                    try
                    {
                        m_value.Add(int.Parse(values[i]));
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
            }
            else
            {
                m_value = new List<int>();
            }
        }
    }

    public class DataGroup
    {
        private string m_name;
        /// <summary>
        /// Keyed by value name; one entry per name regardless of type.
        /// </summary>
        private Dictionary<string, DataType> m_datas;

        public DataGroup(string name)
        {
            m_name = name;
            m_datas = new Dictionary<string, DataType>();
        }

        public DataType getData(string name)
        {
            if (m_datas.ContainsKey(name) == true)
            {
                return (m_datas[name]);
            }

            return (null);
        }

        /// <summary>
        /// Replaces any existing entry of the same name, even one of a different type.
        /// </summary>
        public void setData(DataType data)
        {
            m_datas[data.m_name] = data;
        }

        public string toString()
        {
            // The header comes first, then one line per entry in dictionary enumeration order.
            string result = "[" + m_name + "]\r\n";

            foreach (KeyValuePair<string, DataType> pair in m_datas)
            {
                result += pair.Value.toString();
            }

            return (result);
        }

        public void fromString(string name, string value)
        {
            // Names that were never registered are ignored, so only known keys are read from the
            // file.
            if (m_datas.ContainsKey(name) == true)
            {
                m_datas[name].fromString(value);
            }
        }
    }

    public class DataFile
    {
        private string m_fileName = string.Empty;
        private Dictionary<string, DataGroup> m_groups;

        public DataFile(string fileName)
        {
            m_fileName = fileName;
            m_groups = new Dictionary<string, DataGroup>();
        }

        /// <summary>
        /// Returns the existing group when the name is already present, so repeated calls share one
        /// group.
        /// </summary>
        public DataGroup addGroup(string name)
        {
            if (m_groups.ContainsKey(name) == false)
            {
                m_groups[name] = new DataGroup(name);
            }

            return (m_groups[name]);
        }

        /// <summary>
        /// Creates the group if needed, then adds or replaces the value.
        /// </summary>
        public void addData(string groupName, DataType data)
        {
            if (m_groups.ContainsKey(groupName) == false)
            {
                addGroup(groupName);
            }

            m_groups[groupName].setData(data);
        }

        public bool exists()
        {
            return (File.Exists(GameManager.getInstance().getBaseDirectory() + m_fileName));
        }

        /// <summary>
        /// Rewrites the whole file. WriteLine after each group's text leaves a blank line between
        /// groups, which load skips. Errors are logged and the stream is closed in finally.
        /// </summary>
        public void write()
        {
            StreamWriter stream = null;
            try
            {
                stream = File.CreateText(GameManager.getInstance().getBaseDirectory() + m_fileName);

                foreach (KeyValuePair<string, DataGroup> pair in m_groups)
                {
                    stream.WriteLine(pair.Value.toString());
                }
            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
        }

        public void load()
        {
            // A missing file leaves every registered value unchanged.
            if (File.Exists(GameManager.getInstance().getBaseDirectory() + m_fileName) == true)
            {
                StreamReader stream = null;
                try
                {
                    stream = File.OpenText(GameManager.getInstance().getBaseDirectory() + m_fileName);

                    string currentGroupName = string.Empty;
                    // Reads line by line: blank lines are skipped and a line starting with '['
                    // sets the current group. Other lines split at the first '=' only, so values
                    // may contain '='.
                    string text = stream.ReadLine();
                    while (text != null)
                    {
                        if (text.Length != 0)
                        {
                            if (text[0] != '[')
                            {
                                string[] values = text.Split(new char[] { '=' }, 2);

                                // Lines under a group that is not registered, or before any
                                // header, are ignored.
                                if (m_groups.ContainsKey(currentGroupName) == true)
                                {
                                    // Substring(2) strips the two-character type prefix such as
                                    // "f_". The prefix itself is not checked, so the registered
                                    // entry's type decides how the value is parsed. A line with no
                                    // '=' has no values[1] and throws, which ends the load at that
                                    // line.
                                    m_groups[currentGroupName].fromString(values[0].Substring(2), values[1]);
                                }
                            }
                            else
                            {
                                // Drops the first and last characters, so "[audio]" gives "audio".
                                currentGroupName = text.Substring(1, text.Length - 2);
                            }
                        }
                        text = stream.ReadLine();
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log(e);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                        stream = null;
                    }
                }
            }
        }

        public DataType getData(string groupName, string name)
        {
            if (m_groups.ContainsKey(groupName) == true)
            {
                return (m_groups[groupName].getData(name));
            }

            return (null);
        }

        public DataGroup getGroup(string groupName)
        {
            if (m_groups.ContainsKey(groupName) == true)
            {
                return (m_groups[groupName]);
            }

            return (null);
        }
    }

    private static GameData m_instance = null;

    /// <summary>
    /// File registry; a file appears here only after addFile or a set call.
    /// </summary>
    private Dictionary<string, DataFile> m_files;
    /// <summary>
    /// Used by the shorter set and get overloads; an empty name makes them do nothing or return a
    /// default.
    /// </summary>
    private string m_currentFileName = string.Empty;
    private string m_currentGroupName = string.Empty;

    private GameData()
    {
        m_files = new Dictionary<string, DataFile>();
    }

    public bool fileExists(string fileName)
    {
        return (File.Exists(GameManager.getInstance().getBaseDirectory() + fileName));
    }

    public DataFile addFile(string fileName)
    {
        // Repeated calls return the same DataFile, so values set earlier are kept.
        if (m_files.ContainsKey(fileName) == false)
        {
            m_files[fileName] = new DataFile(fileName);
        }

        return (m_files[fileName]);
    }

    public void loadFile(string fileName)
    {
        // Unregistered names are ignored, so a file must be added, usually through set, before
        // loading.
        if (m_files.ContainsKey(fileName) == true)
        {
            m_files[fileName].load();
        }
    }

    public void saveFile(string fileName)
    {
        if (m_files.ContainsKey(fileName) == true)
        {
            m_files[fileName].write();
        }
    }

    #region Set/Get current file/group

    public void setCurrentFile(string fileName)
    {
        m_currentFileName = fileName;
    }

    public void setCurrentGroup(string groupName)
    {
        m_currentGroupName = groupName;
    }

    public void setCurrentFileAndGroupName(string fileName, string groupName)
    {
        m_currentFileName = fileName;
        m_currentGroupName = groupName;
    }

    #endregion

    #region String

    public void set(string fileName, string groupName, string name, string value)
    {
        // Each set builds a new value object, replacing any entry of that name in the group.
        addFile(fileName).addGroup(groupName).setData(new StringData(name, value));
    }

    public void set(string groupName, string name, string value)
    {
        // Does nothing while no current file is set. The two-name variants also need a current
        // group.
        if (m_currentFileName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(groupName).setData(new StringData(name, value));
        }
    }

    public void set(string name, string value)
    {
        if (m_currentFileName.Length > 0 && m_currentGroupName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(m_currentGroupName).setData(new StringData(name, value));
        }
    }

    public string getString(string fileName, string groupName, string name)
    {
        // Lookups are direct. An unregistered file throws KeyNotFoundException; a missing group or
        // value gives null and then a NullReferenceException; a value of another type throws
        // InvalidCastException.
        return (((StringData)m_files[fileName].getData(groupName, name)).m_value);
    }


    public string getString(string groupName, string name)
    {
        // The shorter overloads return a default only when the current file or group name is
        // empty; other lookup failures throw as in the full overload.
        if (m_currentFileName.Length != 0)
        {
            return (((StringData)m_files[m_currentFileName].getData(groupName, name)).m_value);
        }
        return (null);
    }

    public string getString(string name)
    {
        if (m_currentFileName.Length != 0 && m_currentGroupName.Length != 0)
        {
            return (((StringData)m_files[m_currentFileName].getData(m_currentGroupName, name)).m_value);
        }
        return (null);
    }

    #endregion

    #region Float

    public void set(string fileName, string groupName, string name, float value)
    {
        addFile(fileName).addGroup(groupName).setData(new FloatData(name, value));
    }

    public void set(string groupName, string name, float value)
    {
        if (m_currentFileName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(groupName).setData(new FloatData(name, value));
        }
    }

    public void set(string name, float value)
    {
        if (m_currentFileName.Length > 0 && m_currentGroupName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(m_currentGroupName).setData(new FloatData(name, value));
        }
    }

    public float getFloat(string fileName, string groupName, string name)
    {
        return (((FloatData)m_files[fileName].getData(groupName, name)).m_value);
    }

    public float getFloat(string groupName, string name)
    {
        if (m_currentFileName.Length != 0)
        {
            return (((FloatData)m_files[m_currentFileName].getData(groupName, name)).m_value);
        }
        return (0);
    }

    public float getFloat(string name)
    {
        if (m_currentFileName.Length != 0 && m_currentGroupName.Length != 0)
        {
            return (((FloatData)m_files[m_currentFileName].getData(m_currentGroupName, name)).m_value);
        }
        return (0);
    }

    #endregion

    #region Int

    public void set(string fileName, string groupName, string name, int value)
    {
        addFile(fileName).addGroup(groupName).setData(new IntData(name, value));
    }

    public void set(string groupName, string name, int value)
    {
        if (m_currentFileName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(groupName).setData(new IntData(name, value));
        }
    }

    public void set(string name, int value)
    {
        if (m_currentFileName.Length > 0 && m_currentGroupName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(m_currentGroupName).setData(new IntData(name, value));
        }
    }

    public int getInt(string fileName, string groupName, string name)
    {
        return (((IntData)m_files[fileName].getData(groupName, name)).m_value);
    }

    public int getInt(string groupName, string name)
    {
        if (m_currentFileName.Length != 0)
        {
            return (((IntData)m_files[m_currentFileName].getData(groupName, name)).m_value);
        }
        return (0);
    }

    public int getInt(string name)
    {
        if (m_currentFileName.Length != 0 && m_currentGroupName.Length != 0)
        {
            return (((IntData)m_files[m_currentFileName].getData(m_currentGroupName, name)).m_value);
        }
        return (0);
    }

    #endregion

    #region Bool

    public void set(string fileName, string groupName, string name, bool value)
    {
        addFile(fileName).addGroup(groupName).setData(new BoolData(name, value));
    }

    public void set(string groupName, string name, bool value)
    {
        if (m_currentFileName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(groupName).setData(new BoolData(name, value));
        }
    }

    public void set(string name, bool value)
    {
        if (m_currentFileName.Length > 0 && m_currentGroupName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(m_currentGroupName).setData(new BoolData(name, value));
        }
    }

    public bool getBool(string fileName, string groupName, string name)
    {
        return (((BoolData)m_files[fileName].getData(groupName, name)).m_value);
    }

    public bool getBool(string groupName, string name)
    {
        if (m_currentFileName.Length != 0)
        {
            return (((BoolData)m_files[m_currentFileName].getData(groupName, name)).m_value);
        }
        return (false);
    }

    public bool getBool(string name)
    {
        if (m_currentFileName.Length != 0 && m_currentGroupName.Length != 0)
        {
            return (((BoolData)m_files[m_currentFileName].getData(m_currentGroupName, name)).m_value);
        }
        return (false);
    }

    #endregion

    #region IntList

    public void set(string fileName, string groupName, string name, List<int> value)
    {
        addFile(fileName).addGroup(groupName).setData(new IntListData(name, value));
    }

    public void set(string groupName, string name, List<int> value)
    {
        if (m_currentFileName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(groupName).setData(new IntListData(name, value));
        }
    }

    public void set(string name, List<int> value)
    {
        if (m_currentFileName.Length > 0 && m_currentGroupName.Length > 0)
        {
            addFile(m_currentFileName).addGroup(m_currentGroupName).setData(new IntListData(name, value));
        }
    }

    public List<int> getIntList(string fileName, string groupName, string name)
    {
        // Returns the stored list itself, so a caller's changes alter the value that will be
        // saved.
        return (((IntListData)m_files[fileName].getData(groupName, name)).m_value);
    }

    public List<int> getIntList(string groupName, string name)
    {
        if (m_currentFileName.Length != 0)
        {
            return (((IntListData)m_files[m_currentFileName].getData(groupName, name)).m_value);
        }
        return (null);
    }

    public List<int> getIntList(string name)
    {
        if (m_currentFileName.Length != 0 && m_currentGroupName.Length != 0)
        {
            return (((IntListData)m_files[m_currentFileName].getData(m_currentGroupName, name)).m_value);
        }
        return (null);
    }

    #endregion

    /// <summary>
    /// Created on the first call and reused afterwards.
    /// </summary>
    public static GameData getInstance()
    {
        if (m_instance == null)
        {
            m_instance = new GameData();
        }
        return (m_instance);
    }
}
