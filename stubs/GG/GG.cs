// Stand-in for GG (the GG platform SDK core: sign-in, its screens' services and helpers). It signs nobody in: it records
// what it is asked (asked) and logs it. Open and Exit open and close the login view (view); LoginFacebook opens the web
// sign-in view through openWebView, which whoever builds the screens sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace DraviDex
{
	public class GG : MonoBehaviour
	{
		public static GG instance;
		public static string layer = "GG";

		public string app_id;
		public string app_secret;
		public string app_code;
		public string FBAT;
		public string token;
		public string uid;
		public string ref_id;
		public string ip_address;
		public string unixtimestamp;
		public JSONNode user_profile = new JSONClass();
		public LoginType login_type;
		public bool isLoading;
		public float loader_delay;
		public ParticleSystem loader;
		public GGPopup pop;
		public GameObject view;
		public Action<string> openWebView;
		public List<string> asked = new List<string>();

		void Awake()
		{
			instance = this;
		}

		void Ask(string what)
		{
			asked.Add(what);
			Debug.Log("GG: " + what);
		}

		public void Open()
		{
			Ask("Open");
			view.SendMessage("Open");
		}

		public void Exit()
		{
			Ask("Exit");
			view.SendMessage("Close");
		}

		public void Register()
		{
			Ask("Register");
		}

		public void ForgotPwd()
		{
			Ask("ForgotPwd");
		}

		public void CompleteGuestLogin()
		{
			Ask("CompleteGuestLogin");
		}

		public void LoginFacebook()
		{
			Ask("LoginFacebook");
			openWebView("https://auth.portal.example/Authenticate_V3/FacebookGateWay.aspx?app_id=" + app_id);
		}

		public IEnumerator AuthenSSO(string name, string pwd)
		{
			Ask("AuthenSSO " + name + " " + pwd);
			yield break;
		}

		public IEnumerator AuthenGT()
		{
			Ask("AuthenGT");
			yield break;
		}

		public IEnumerator HandleCodeAndFBAT()
		{
			Ask("HandleCodeAndFBAT " + app_code + " " + FBAT);
			yield break;
		}

		public IEnumerator UpdateUnixTimestamp()
		{
			unixtimestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
			yield break;
		}

		public void Loading(bool show)
		{
			isLoading = show;
			if (!show) return;
			loader.enableEmission = true;
			loader_delay = 0.5f;
		}

		public void Popup(string message, float delay)
		{
			Ask("Popup " + message);
			pop.message = message;
			pop.okayed = false;
		}

		public string GetStar(int length)
		{
			return new string('*', length);
		}

		public static string GetMD5(string input)
		{
			return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
		}

		public static void SetLayerRecursively(GameObject go, string layerName)
		{
			go.layer = LayerMask.NameToLayer(layerName);
			foreach (Transform child in go.transform) SetLayerRecursively(child.gameObject, layerName);
		}
	}
}
