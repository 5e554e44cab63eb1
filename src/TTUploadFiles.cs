/// <summary>
/// Posts one or more local files, together with uid, bookid and chapter fields, in a single
/// BestHTTP multipart request. Upload progress is forwarded to the process delegate, and the result
/// is logged when the request ends.
/// </summary>
public class TTUploadFiles
{
	public System.Action<long, long, bool> process;

	public TTUploadFiles()
	{
	}

	public void UploadFiles(string url, string[] paths, string uid, string bookid, string chapter)
	{
		BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(new System.Uri(url), BestHTTP.HTTPMethods.Post, OnRequestFinished);
		// The ext field comes from the first path only, so "a/b.wav" gives "wav"; an empty array
		// throws here.
		string[] parts = paths[0].Split('.');
		request.AddField("uid", uid);
		request.AddField("bookid", bookid);
		request.AddField("chapter", chapter);
		request.AddField("ext", parts[parts.Length - 1]);
		for (int i = 0; i < paths.Length; i++)
		{
			// Missing files are skipped silently, so the request may carry fewer parts than there
			// are paths.
			if (System.IO.File.Exists(paths[i]))
			{
				request.AddBinaryData("content[]", System.IO.File.ReadAllBytes(paths[i]));
			}
		}
		request.DisableCache = true;
		request.OnUploadProgress += OnUploadProgress;
		request.Tag = string.Empty;
		request.Send();
	}

	private void OnUploadProgress(BestHTTP.HTTPRequest originalRequest, long uploaded, long uploadLength)
	{
		if (process != null)
		{
			// The third argument is always false in this class; completion is only logged, not
			// reported through process.
			process(uploaded, uploadLength, false);
		}
	}

	private void OnRequestFinished(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		System.IO.FileStream fileStream = req.Tag as System.IO.FileStream;
		if (fileStream != null)
		{
			fileStream.Dispose();
		}
		// Any state other than Finished is handled before resp is touched, so the status branches
		// below run only for completed requests.
		if (req.State != BestHTTP.HTTPRequestStates.Finished)
		{
			UnityEngine.Debug.Log("Request Finished with Error! " + ((req.Exception == null) ? "No Exception" : (req.Exception.Message + "\n" + req.Exception.StackTrace)));
		}
		else if (resp.IsSuccess)
		{
			UnityEngine.Debug.Log(resp.DataAsText);
			UnityEngine.Debug.Log("Done!");
		}
		else
		{
			UnityEngine.Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText));
		}
	}
}
