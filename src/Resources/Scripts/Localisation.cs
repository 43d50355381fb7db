/*
 * Reads locale codes and display names from locales.cfg, then a key-to-text table for each listed
 * locale from its own file. It serves lines for the current locale through a single, lazily
 * created instance. The constructor runs reload, and reload can be called again to rebuild every
 * table.
 */
using UnityEngine;
using System.Collections.Generic;

public class Localisation {
	
	private List<string> m_locales = new List<string>();
	private Dictionary<string, string> m_localeNames = new Dictionary<string, string>();
	private Dictionary<string, Dictionary<string, string>> m_lines = new Dictionary<string, Dictionary<string, string>>();

	private string m_currentLocale = string.Empty;

	private Localisation() {
		reload();
	}

	private static Localisation ms_instance = null;
	public static Localisation getInstance() {
		if(ms_instance == null) {
			ms_instance = new Localisation();
		}
		return ms_instance;
	}

	public void reload() {
		m_locales.Clear();
		m_localeNames.Clear();
		m_lines.Clear();

		System.IO.StreamReader file = null;
		try {
			file = new System.IO.StreamReader("./locales/locales.cfg");
			string line;
			while(!file.EndOfStream) {
				line = file.ReadLine();
				// A line must hold exactly one '=' and be at least three characters long, or it is
				// skipped. A repeated code keeps its first name.
				if(line != null && line.Contains("=") && line.Length > 2) {
					string[] tmp = line.Split(new char[] {'='});
					if(tmp.Length == 2 && !m_localeNames.ContainsKey(tmp[0])) {
						m_locales.Add(tmp[0]);
						m_localeNames.Add(tmp[0], tmp[1]);
					}
				}
			}

			foreach(string locale in m_locales) {
				// A listed locale with no file gets no entry in m_lines, so getLine for it throws
				// KeyNotFoundException.
				if(System.IO.File.Exists("./locales/" + locale + ".cfg")) {
					System.IO.StreamReader localeFile = null;
					try {
						localeFile = new System.IO.StreamReader("./locales/" + locale + ".cfg");

						var localeLines = new Dictionary<string, string>();
						while(!localeFile.EndOfStream) {
							line = localeFile.ReadLine();
							if(line != null && line.Contains("=")) {
								// Splitting only at the first '=' lets text contain '=', so a=b=c
								// maps a to b=c. A later duplicate key overwrites the earlier one.
								string[] tmp = line.Split(new char[] {'='}, 2);
								localeLines[tmp[0]] = tmp[1];
							}
						}

						m_lines.Add(locale, localeLines);
					} catch(System.Exception e) {
						UnityEngine.Debug.Log(e.Message);
					} finally {
						if(localeFile != null) {
							localeFile.Close();
							localeFile = null;
						}
					}
				}
			}

			// The chosen locale is kept across reloads if it is still listed; otherwise it falls
			// back to the first. With no locales listed, this indexing throws and is caught below.
			if(!m_locales.Contains(m_currentLocale)) {
				m_currentLocale = m_locales[0];
			}

		} catch(System.Exception e) {
			UnityEngine.Debug.Log(e.Message);
		} finally {
			if(file != null) {
				file.Close();
				file = null;
			}
		}
	}

	public void setLocale(string localeName) {
		// The code is not checked, so an unknown locale makes later getLine and getLocaleName
		// calls throw.
		m_currentLocale = localeName;
	}

	public string getLocale() { return m_currentLocale; }

	public string getLocaleFromName(string name) {
		foreach(KeyValuePair<string, string> pair in m_localeNames) {
			if(pair.Value == name) {
				return pair.Key;
			}
		}

		// An unmatched name falls back to the first listed locale.
		return m_locales[0];
	}
	
	public string getLocaleName(string locale) {
		return m_localeNames[locale];
	}
	public string getLocaleName() { return m_localeNames[m_currentLocale]; }

	/// <summary>
	/// Returns the internal list itself, which reload clears and refills.
	/// </summary>
	public List<string> getLocales() { return m_locales; }

	public string getLine(string lineName) {
		// Throws KeyNotFoundException when the locale or the key is absent.
		return m_lines[m_currentLocale][lineName];
	}
	public string getLine(string localeName, string lineName) {
		return m_lines[localeName][lineName];
	}
}
