/*
 * Keeps one FileLog per file name behind a single, lazily created instance. Files are opened on
 * first use, and failed creations are recorded in an error list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LogManager {

	private Dictionary<string, FileLog> m_fileLogs = new Dictionary<string, FileLog>();
	private List<string> m_errors = new List<string>();

	private LogManager() {	}

	private static LogManager m_instance = null;
	public static LogManager getInstance() {
		if(m_instance == null) {
			m_instance = new LogManager();
		}
		return m_instance;
	}

	public void createLogFile(string fileName, bool timeStamp = false, bool append = false) {
		if(!m_fileLogs.ContainsKey(fileName)) {
			// A FileLog that fails isReady stays in the map, so later calls reuse it rather than
			// retrying creation.
			m_fileLogs.Add(fileName, new FileLog(fileName, timeStamp, append));
			if(!m_fileLogs[fileName].isReady()) {
				UnityEngine.Debug.Log("Creation of \"" + fileName + "\" failed.");
				m_errors.Add("Creation of \"" + fileName + "\" failed.");
			}
		}
	}

	public FileLog getLog(string fileName) {
		if(m_fileLogs.ContainsKey(fileName)) {
			return m_fileLogs[fileName];
		}
		else {
			return null;
		}
	}

	public void log(string fileName, string line, bool flush = false) {
		if(!m_fileLogs.ContainsKey(fileName)) {
			// Writing to an unknown name first opens it with no timestamp and no append.
			createLogFile(fileName, false, false);
		}

		m_fileLogs[fileName].log(line, flush);
	}

	public void closeAll() {
		// Entries stay in the map after closing, so getLog still returns them.
		foreach(KeyValuePair<string, FileLog> pair in m_fileLogs) {
			pair.Value.close();
		}
	}
}
