/*
 * Writes a message to the Unity log, tagged with the runtime type name of the object passed in, or
 * with nothing when it is null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DomLog {
	public delegate void logCallback(String str);
	
	public static logCallback pLogCallback = null;
	public static logCallback devLogCallback = null;


	public static bool enable = false;
	public static List<string> enableOnly = new List<string>(){};


	public static void ReleaseLog(object obj, String log)
	{
		string className = string.Empty;
		if (obj != null)
		{
			className = obj.GetType().ToString();
		}
		
		string tmpLog = log;
		// Longer messages are split into 10000-character pieces: 25000 characters give lines of
		// 10000, 10000 and 5000.
		while (tmpLog.Length > 10000)
		{
			UnityEngine.Debug.Log(className + ": " + tmpLog.Substring(0,10000));
			tmpLog = tmpLog.Substring(10000);
		}
		
		UnityEngine.Debug.Log(className + ": " + tmpLog);
		
		
	}
}
