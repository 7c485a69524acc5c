using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class SydanoHttplib
{
	public class HttpRequest
	{
		public WWW request;
		public DateTime timeout;
		public bool isAbort;
		public SydanoDelegateType.void_delegate_bool_string callback;

		public bool IsTimeout() { return DateTime.Now > timeout; }
	}

	private static List<HttpRequest> requestList = new List<HttpRequest>();

    public static HttpRequest Request(string url, Hashtable param, SydanoDelegateType.void_delegate_bool_string callback, int timeout = 10)
	{
		HttpRequest r = new HttpRequest();
		r.callback = callback;
		r.isAbort = false;
		// The deadline is an absolute time; a timeout of 10 at 12:00:00 gives 12:00:10.
		r.timeout = DateTime.Now.AddSeconds(timeout);
        WWWForm form = new WWWForm();
        foreach (string key in param.Keys)
        {
            form.AddField(key, param[key].ToString());
        }
		r.request = new WWW(url, form);
		requestList.Add(r);
		return r;
	}

	public static void Update()
	{
		if (requestList.Count == 0)
			return;

		for (int i = 0; i < requestList.Count; i++)
		{
			HttpRequest r = requestList[i];
			// A request past its deadline is reported once with false and the text "604". Setting
			// isAbort also blocks the completion branch below, even within the same pass.
			if (r.isAbort == false && r.IsTimeout())
			{
				r.isAbort = true;
				r.callback(false, SydanoErrorCode.INTERNAL_LOGIN_REQUEST_TIME_OUT.ToString());
			}
			if (r.isAbort == false && r.request.isDone == true)
			{
				string info = string.Empty;
				r.callback(SydanoUtils.GetHttpResp(r.request, out info), info);
			}
		}

		// Only finished requests are removed, so a timed-out request stays listed until WWW
		// completes.
		requestList.RemoveAll(delegate(HttpRequest obj)
		{
			return obj.request.isDone;
		});
	}
}
