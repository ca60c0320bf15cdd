/*
 * Runs one HTTP GET at a time and exposes its outcome through polled flags. Request starts a
 * coroutine only when no request is in flight; callers then check IsBusy, IsResponsed and IsError
 * and read the stored text or bytes.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class WebRequestManager : MonoBehaviour
{
	// private ********************************************************************
	
	private bool bBusy;	// リクエスト中か？

	private bool bResponsed;	// レスポンス終了したか？

	private bool bError;	// エラーが発生したか？

	private string strRequestURL = string.Empty;	// リクエストURL

	private string strResponseText = string.Empty;	// レスポンステキスト

	private byte[] byResponseBinary;	// レスポンスバイナリ

	// MonoBehaviour **************************************************************
	
	// Use this for initialization
	private void Start ()
	{
		bBusy = false;
		bResponsed = false;
		bError = false;
		strResponseText = string.Empty;
    }
	
	// method *********************************************************************
	
	/// <summary>
	/// リクエスト開始
	/// </summary>
	public void Request( string strURL )
	{
		// A call made while a request is running is dropped, not queued.
		if (!bBusy)
        {
			
			bBusy = true;
			bResponsed = false;
			bError = false;
			strRequestURL = strURL;
			StartCoroutine(GetText( strRequestURL));
			
		}
	}
	
	/// <summary>
	/// リクエスト中か？
	/// </summary>
	public bool IsBusy()
    {
		return bBusy;
	}
	
	/// <summary>
	/// 通信終了したか？
	/// </summary>
	public bool IsResponsed()
	{
		return bResponsed;
	}
	
	/// <summary>
	/// エラーが発生したか？
	/// </summary>
	public bool IsError()
	{
		return bError;
	}
	
	/// <summary>
	/// レスポンス取得
	/// </summary>
	public string GetResponseString()
    {
		return strResponseText;
	}

    /// <summary>
    /// レスポンス取得
    /// </summary>
    public byte[] GetResponseBinary()
    {
        return byResponseBinary;
    }

    // private **********************************************************************
	
	/// <summary>
	/// 指定されたURLのページをダウンロードして、戻り値にstringで返す
	/// </summary>
	private IEnumerator GetText( string strURL )
	{
        // HTTPアクセス
        UnityWebRequest request = UnityWebRequest.Get(strURL);
        // Yields until the transfer finishes, after which the flags are updated.
        yield return request.Send();

        // 通信エラー?
		if ( request.isError)
		{
			
			bBusy = false;
			bResponsed = false;
			bError = true;
			Debug.Log( request.error );

        }
		else
		{
			
			bBusy = false;
			bResponsed = true;
			bError = false;
			
			// A non-200 reply still counts as a response but leaves the previously stored text and
			// bytes in place, which are empty text and null bytes before the first 200.
			if ( request.responseCode == 200 )
			{
				strResponseText = request.downloadHandler.text;
                byResponseBinary = request.downloadHandler.data;
                Debug.Log("WebRequestManager:Response" + strResponseText );
			}
        }
		// Disposing frees the request's native resources once its results have been read.
		request.Dispose();
	}
}
