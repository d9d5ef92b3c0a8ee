/*
 * Groups static helpers that share no state: component lookup up the hierarchy, UTF-8 and MD5
 * conversion, Rijndael CBC encryption to and from Base64, intercept and line-intersection math,
 * Android package queries through Java interop, countdown text, scroll positioning with a DOTween
 * move, and layer and canvas-position utilities.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Dorretra.Util
{
	public class Util : MonoBehaviour
	{
		public Util ()
		{
		}

		/// <summary>
		/// Checks go itself, then each ancestor upward, and returns the first T found, or null when
		/// none has one or go is null.
		/// </summary>
		public static T FindInParents<T> (GameObject go) where T : Component
		{
			if (go == null) {
				return null;
			}

			var comp = go.GetComponent<T> ();

			if (comp != null) {
				return comp;
			}
			
			Transform t = go.transform.parent;
			while (t != null && comp == null) {
				comp = t.gameObject.GetComponent<T> ();
				t = t.parent;
			}
			return comp;
		}

		public static string UTF8ByteArrayToString (byte[] characters)
		{
			
			UTF8Encoding encoding = new UTF8Encoding ();
			string constructedString = encoding.GetString (characters);
			return (constructedString);
		}
		
		public static byte[] StringToUTF8ByteArray (string pXmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding ();
			byte[] byteArray = encoding.GetBytes (pXmlString);
			return byteArray;
		}
		
		//MD5加密
		public static string MD5 (string inputString)
		{
			UTF8Encoding encoding = new UTF8Encoding ();
			byte[] stringBytes = encoding.GetBytes (inputString);

			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider ();
			byte[] hash = md5.ComputeHash (stringBytes);
			string str = string.Empty;
			for (int i = 0; i < hash.Length; i++) {
				// Each byte becomes two lowercase hex digits, with PadLeft restoring a lost
				// leading zero (0x0A gives "0a"), so 16 bytes give 32 characters.
				str += Convert.ToString (hash [i], 16).PadLeft (2, '0');
			}

			return str.PadLeft (32, '0');
		}

		//=======================RJ128加解密===============================
		public static String EncryptRJ128 (string inputString, string key128bit, string iv128bit)
		{
			string plainText = inputString;
			RijndaelManaged myRijndael = new RijndaelManaged ();
			
			// ISO10126 padding ends in random bytes, so the same text can encrypt to different
			// output.
			myRijndael.Padding = PaddingMode.ISO10126;
			myRijndael.Mode = CipherMode.CBC;
			myRijndael.KeySize = 128;
			myRijndael.BlockSize = 128;
			
			byte[] encrypted;
			byte[] encrypt;
			byte[] keyArry = new byte[0];
			byte[] ivArry = new byte[0];
			// Key and IV are the UTF-8 bytes of the given strings; the IV must come to 16 bytes to
			// match the 128-bit block.
			keyArry = System.Text.Encoding.UTF8.GetBytes (key128bit);
			ivArry = System.Text.Encoding.UTF8.GetBytes (iv128bit);
			
			ICryptoTransform encryptor = myRijndael.CreateEncryptor (keyArry, ivArry);
			
			MemoryStream msEncrypt = new MemoryStream ();
			CryptoStream csEncrypt = new CryptoStream (msEncrypt, encryptor, CryptoStreamMode.Write);
			
			encrypt = System.Text.Encoding.UTF8.GetBytes (plainText);
			csEncrypt.Write (encrypt, 0, encrypt.Length);
			csEncrypt.FlushFinalBlock ();
			
			encrypted = msEncrypt.ToArray ();
			
			return Convert.ToBase64String (encrypted);
		}
		
		/// <summary>
		/// Reverses EncryptRJ128 when given the same key and IV strings; input that is not Base64
		/// makes FromBase64String throw.
		/// </summary>
		public static string DecryptRJ128 (string inputString, string key128bit, string iv128bit)
		{
			string cipherText = inputString;
			RijndaelManaged myRijndael = new RijndaelManaged ();
			myRijndael.Padding = PaddingMode.ISO10126;
			myRijndael.Mode = CipherMode.CBC;
			myRijndael.KeySize = 128;
			myRijndael.BlockSize = 128;
			
			byte[] keyArry = new byte[0];
			byte[] ivArry = new byte[0];
			
			keyArry = System.Text.Encoding.UTF8.GetBytes (key128bit);
			ivArry = System.Text.Encoding.UTF8.GetBytes (iv128bit);
			
			ICryptoTransform decryptor = myRijndael.CreateDecryptor (keyArry, ivArry);
			
			byte[] encrypted = Convert.FromBase64String (cipherText);
			
			
			// Buffer is as long as the ciphertext; only the bytes actually read are decoded.
			byte[] fromEncrypt = new byte[encrypted.Length];
			
			MemoryStream msDecrypt = new MemoryStream (encrypted);
			CryptoStream csDecrypt = new CryptoStream (msDecrypt, decryptor, CryptoStreamMode.Read);
			int totalRead = 0;
			int bytesRead;
			// Read can return fewer bytes than asked for, so it loops until it returns 0; padding
			// removal leaves totalRead below the ciphertext length.
			while ((bytesRead = csDecrypt.Read (fromEncrypt, totalRead, fromEncrypt.Length - totalRead)) > 0) {
				totalRead += bytesRead;
			}
			
			return System.Text.Encoding.UTF8.GetString (fromEncrypt, 0, totalRead);
		}

		//預判追擊
		public static Vector3 FindInterceptVelocity (Vector3 fromPos, float vMag, Vector3 toPos, Vector3 u)
		{
			// Splits the target velocity u into VS along the line to the target and VN across it;
			// the shooter copies VN so the target never drifts sideways, and spends the rest of
			// speed vMag closing in. With u=(0,0,3), the target on +x and vMag 5, VCS = 4 and the
			// result is (4,0,3). If VN is longer than vMag, the square root is NaN.
			Vector3 D = toPos - fromPos;
			D.Normalize ();
			Vector3 VS = Vector3.Dot (u, D) * D;
			Vector3 VN = u - VS;
			Vector3 _VN = VN;
			float w = _VN.magnitude;
			float VCS = Mathf.Sqrt (vMag * vMag - w * w);
			Vector3 VC = D * VCS;
			Vector3 V = VC + VN;
			return V;
		}
		
		//預判追擊 取到新座標
		public static Vector3 FindInterceptPoint (Vector3 p1, float s, Vector3 p2, Vector3 v2)
		{
			Vector3 dir = Util.FindInterceptVelocity (p1, s, p2, v2);
			// Given the shell and ships motion find where they coincide.
			// The intecept is a point in space so the equation is:
			//  p1 + dir1 * t1 = p2 + dir2 * t1
			// Solve for t1, if > 0 then it is a valid intersect (in the future)
			Vector3 intersect;
			// The shot line starts at p1 and the target line at p2; s is measured along the
			// normalized shot direction, so only hits within 20 units of p1 count, and
			// Vector3.zero is returned otherwise.
			if (Util.LineLineIntersection (out intersect, p1, dir.normalized, p2, v2.normalized, 20f)) {
				return intersect;
			}
			
			return Vector3.zero;
		}
		
		public static bool LineLineIntersection (out Vector3 intersection, Vector3 linePoint1,
                                         Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2, float distanceLimit)
		{

			intersection = Vector3.zero;
			
			Vector3 lineVec3 = linePoint2 - linePoint1;
			Vector3 crossVec1and2 = Vector3.Cross (lineVec1, lineVec2);
			Vector3 crossVec3and2 = Vector3.Cross (lineVec3, lineVec2);
			
			float planarFactor = Vector3.Dot (lineVec3, crossVec1and2);
			
			//not coplanar
			if ((planarFactor >= 0.00001f) || (planarFactor <= -.00001f)) {
				return false;
			}

			float s = Vector3.Dot (crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
		
			// check for NaN, if NaN lines are parallel OR s is negative
			if (!float.IsNaN (s) && s >= 0 && s <= distanceLimit) {
				intersection = linePoint1 + (lineVec1 * s);
				return true;
			} else {
				return false;
			}
		}

		public static bool IsNaN (Quaternion q)
		{
			return (float.IsNaN (q.x) || float.IsNaN (q.y) || float.IsNaN (q.z) || float.IsNaN (q.w));
		}

		//取得找像機正看平面的座標 (y=0)
		public static Vector3 GetHPosition (Vector3 position){
			return new Vector3 (position.x, 0f, position.z);
		}
		
		//括平台ANDRIOD OR IOS
		public static string GetAPIPlatformFromUnityPlatform ()
		{
			// Anything other than an Android or iOS player, the editor included, gives "other".
			if (UnityEngine.Application.platform == RuntimePlatform.Android) {
				return "android";
			} else if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
				return "ios";
			} else {
				return "other";
			}
		}  

		//取得URL 
		public static string GetAppStoreUrl ()
		{
			// Builds a market scheme details link from this app's identifier.
			return string.Format ("market://details?id={0}", UnityEngine.Application.identifier);
		}
		//取得App的版本號碼(version號碼)
		public static string GetAppVersion ()
		{
			// Asks the current activity's PackageManager for the app's own PackageInfo and reads
			// versionName; this works only through Android Java interop.
			AndroidJavaClass version = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject versionObj = version.GetStatic<AndroidJavaObject> ("currentActivity");
			return versionObj.Call<AndroidJavaObject> ("getPackageManager")
				.Call<AndroidJavaObject> ("getPackageInfo", versionObj.Call<string> ("getPackageName"), 0)
					.Get<string> ("versionName");
		}
		//取得App的Build號碼(versionCode號碼)
		public static string GetBuildVersion ()
		{
			// Same lookup, but returns the integer versionCode as text.
			AndroidJavaClass version = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject versionObj = version.GetStatic<AndroidJavaObject> ("currentActivity");
			return versionObj.Call<AndroidJavaObject> ("getPackageManager")
				.Call<AndroidJavaObject> ("getPackageInfo", versionObj.Call<string> ("getPackageName"), 0)
					.Get<int> ("versionCode")
					.ToString ();
		}

		//驗證是否有facebook
		public static bool checkFacebookInstalled(){
			AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = ajc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject pm = jo.Call<AndroidJavaObject>("getPackageManager");
			AndroidJavaObject appInfo = null;
			try {
				// getLaunchIntentForPackage returns null when no launchable app has that package,
				// so a null result or a logged UnityException yields false.
				appInfo = pm.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.facebook.katana");
			} catch (UnityException e) {
				Debug.Log("exception" + e.Message);
			}
			if (appInfo == null) {
				return false;
			}
			return true;
		}

		//複製到剪貼簿
		public static void CopyToClipboard (string str)
		{
			if (Application.platform != RuntimePlatform.OSXEditor) {
				// Every platform except the macOS editor goes through AndroidPlugin; in that
				// editor nothing is copied.
				AndroidPlugin.CopyMessgeToClipBord (str);
			} else {
			}
		}
		//計算時間差 回傳給原生
		static double DateTimeToUnixTimestamp (DateTime dateTime)
		{
			// The epoch is converted to local time, so a local DateTime gives seconds since the
			// UTC epoch.
			return (dateTime - new DateTime (1970, 1, 1).ToLocalTime ()).TotalSeconds;
		}

		/// <summary>
		/// Positive when secInTime is in the past, negative when it is still ahead.
		/// </summary>
		static double CalcTimeDifferent (double secInTime)
		{
			DateTime dtimeNow = System.DateTime.Now;
			double secnowTime = DateTimeToUnixTimestamp (dtimeNow);
			double timeDit = secnowTime - secInTime;
			return timeDit;
		}

		//取得剩餘時間
		public static string GetReaminTime (double endAt)
		{
			// The absolute gap treats past and future endAt alike; 90061 seconds is 1 day 01:01:01
			// and uses the day format, while under a day only two-digit hours, minutes and seconds
			// are passed.
			double totalSeconds = System.Math.Abs (CalcTimeDifferent (endAt));
			TimeSpan t = TimeSpan.FromSeconds (totalSeconds);
			if (t.Days > 0) {
				return string.Format (SolneNo.Localization.Localization.Get ("lblRemainTime1"), t.Days, t.Hours.ToString ("00"), t.Minutes.ToString ("00"), t.Seconds.ToString ("00"));
			} else {
				return string.Format (SolneNo.Localization.Localization.Get ("lblRemainTime2"), t.Hours.ToString ("00"), t.Minutes.ToString ("00"), t.Seconds.ToString ("00"));
			}
		}

		//介面滑動到指定座標位置
		public static void ScrollTo(RectTransform rtContainer, RectTransform rtTarget, RectTransform rtUnlockTarget=null, Action<RectTransform> unlockScrollCompleted=null, float targetPos=2f)
		{
			// Rebuilds canvases so sizes and positions are current. A container taller than its
			// parent jumps so the target sits 1/targetPos of the viewport below its top, never
			// above 0: target y -800, viewport 600 and targetPos 2 give 500.
			Canvas.ForceUpdateCanvases ();

			RectTransform rt = rtContainer.transform.parent.GetComponent<RectTransform>();
			if(rt.sizeDelta.y < rtContainer.sizeDelta.y)
			{
				float newY = (-rtTarget.anchoredPosition.y);
				float fMaxLimitY = Mathf.Max( 0, newY - (rt.sizeDelta.y / targetPos));
				rtContainer.anchoredPosition = new Vector2(rtContainer.anchoredPosition.x, fMaxLimitY); 
			}

			if(rtUnlockTarget != null)
			{
				float newUnlockY =(-rtUnlockTarget.anchoredPosition.y);
				float fUnlockMaxLimitY = Mathf.Max( 0, newUnlockY - (rt.sizeDelta.y / targetPos));

				// Then tweens local Y over one second toward the unlock target by the same
				// formula, and passes that target to the callback when the tween completes.
				rtContainer.DOLocalMoveY (fUnlockMaxLimitY, 1.0f, false).OnComplete(()=> { if(unlockScrollCompleted != null) unlockScrollCompleted(rtUnlockTarget); } );
			}
		}

		//變換物件的圖層
		public static void ChangeLayersRecursively(Transform trans, string name)
		{
			// Sets the layer of every descendant but not of trans itself.
			foreach(Transform child in trans)
			{
				child.gameObject.layer = LayerMask.NameToLayer (name);
				ChangeLayersRecursively(child, name);
			}
		}
			
		//取得canvas的座標
		public static Vector2 GetCanvasPosition (RectTransform rectTransform, Vector2 rectDeltaPost)
		{
			// rectDeltaPost (0,0) picks the rect's bottom-left and (1,1) its top-right; the local
			// positions of the rect and of every ancestor below the root are then added, ignoring
			// scale and rotation.
			Rect r = rectTransform.rect;

			float x = Mathf.Lerp (r.x, r.x + r.width, rectDeltaPost.x);
			float y = Mathf.Lerp (r.y, r.y + r.height, rectDeltaPost.y);

			Vector3 p = rectTransform.localPosition;

			for (Transform parent = rectTransform.parent; parent.parent != null; parent = parent.parent) {
				p += parent.localPosition;
			}

			return new Vector2 (p.x + x, p.y + y);
		}


	}
		
}
