using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using TF;

/// <summary>
/// This is a simple Debug.Log listener that writes the debug log to a file 
/// (does not erase file on restart, but new logs are appended at the end of the file)
/// </summary>
public class FileLogger : MonoBehaviour {

	/// <summary>
	/// Fixed at enable time, so one file collects a whole enabled session.
	/// </summary>
	private DateTime dateValue = DateTime.Now;
	private string logName
	{
		get
		{
			// hh is the 12-hour clock, so the name carries no AM/PM.
			string format = dateValue.ToString ("yyyyMMddhhmmss");
			return Application.dataPath + "/log" + format + ".txt";
		}
	}

	void OnEnable()
	{
		// A new timestamp here starts a new file on each enable.
		dateValue = DateTime.Now;
		Application.logMessageReceived += Application_logMessageReceived;
	}

	void OnDisable()
	{
		Application.logMessageReceived -= Application_logMessageReceived;
	}

	void Application_logMessageReceived (string condition, string stackTrace, LogType type)
	{
		List<byte> data = new List<byte>();

		// Every message reads and rewrites the whole file, so cost grows with file size.
		if (File.Exists(logName)) {
			data.AddRange(File.ReadAllBytes(logName));
		}

		string log = DateTime.Now.ToString("hh:mm:ss")
			+ " " + Time.frameCount.ToString("D6")
				+ " " + (TFEngine.Instance != null ? TFEngine.Instance.EngineTime : 0).ToString("D6")
				+ " " + Time.deltaTime.ToString("G5")
				+ " " + Time.fixedDeltaTime.ToString("G5")
				+ " " + type.ToString()
				+ ": " + condition
				+ "; " + stackTrace
				+ "\r\n";
		// ASCII encoding turns any non-ASCII character into '?'.
		data.AddRange (Encoding.ASCII.GetBytes (log));
		File.WriteAllBytes (logName, data.ToArray ());
	}
}
