/*
 * Writes text lines to a file under the game base directory, optionally prefixed with a timestamp.
 * The constructor either truncates or appends, then marks the log ready. Any failure while opening
 * or writing closes the stream and leaves the log not ready, after which log calls do nothing. The
 * finalizer writes a closing line if the file is still open.
 */
using UnityEngine;
using System;
using System.IO;

public class FileLog
{
	private StreamWriter m_stream;
	private bool m_ready = false;
	
	private bool m_timeStamp = false;
	
	public FileLog(string fileName, bool timeStamp = false, bool append = false)
	{
		try
		{
			if (append == false)
			{
				m_stream = File.CreateText(GameManager.getInstance().getBaseDirectory() + fileName);
			}
			else
			{
				m_stream = File.AppendText(GameManager.getInstance().getBaseDirectory() + fileName);
			}
			
			m_ready = true;

            // The timestamp flag is set only after the file opens, so a failed open leaves it
            // false.
            m_timeStamp = timeStamp;
		}
		catch (System.Exception)
		{
            close();
		}
	}
	
	public bool isReady()
	{
		return (m_ready);
	}
	
	public void log(string s, bool flush = false)
	{
		if (isReady() == true)
		{
			try
			{
				if (m_timeStamp == true)
				{
	                m_stream.WriteLine("[" + string.Format("{0:yy/MM/dd HH:mm:ss}", DateTime.Now) + "] " + s);
				}
				else
				{
                	m_stream.WriteLine(s);
				}
				
				if (flush == true)
					m_stream.Flush();
			}
			catch (System.Exception)
			{
				if (m_stream != null)
				{
					m_stream.Close();
					m_stream = null;
				}
				m_ready = false;
			}
		}
	}
	
	public void close()
	{
		if (m_stream != null)
		{
			m_stream.Close();
			m_stream = null;
		}
		m_ready = false;
	}
	
	~FileLog()
	{
		if (isReady() == true)
		{
			log("-- File closed --", true);
			close();
		}
	}
}
