/*
 * Runs the login menu, calling Raycast, UpdateParam, UpdatePosition and HandleAndroidBackButton on
 * every frame. A tapped Button's cmd string goes to DoAction, which opens the on-screen keyboard
 * or calls into GG.instance. Keyboard text is copied into input_name and input_pwd and shown on
 * the MenuItem for the current orientation. UpdatePosition slides the panel in or out by isOpen,
 * which Open and Close set, and stacks the visible ViewItems vertically. back_button_action is
 * shared state: DoAction, Open and Close write it, and the Escape handler reads it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
 
namespace DraviDex {
	/*
	 * GG Interface Controller
	*/
	
	public class ViewController: MonoBehaviour {
		
		/// <summary>
		/// Filled from keyboard.text in UpdateParam, with input_state choosing the field; the name
		/// is URL-escaped when sent.
		/// </summary>
		public string input_name = string.Empty;
		public string input_pwd = string.Empty;
		
		public Camera cam;
		public Transform slider;
		/// <summary>
		/// Index 0 is the portrait layout and index 1 the landscape layout. UpdatePosition reads
		/// view_item entries 1–5 of the first and 1–3 of the second.
		/// </summary>
		public MenuItem[] menu_item;
		public GameObject exit_btn;
		public GameObject exit_btn2;
		public GameObject anchor_r;
		public InputState input_state = InputState.none;
		public string back_button_action = string.Empty;
		protected bool isOpen = false;
	
		protected TouchScreenKeyboard keyboard;
		protected string status_text = string.Empty;

		/// <summary>
		/// Indexed the same way as menu_item.
		/// </summary>
		public GameObject []or;

		#region Interactive words
		public bool show_sso = false;
		public bool show_fb = false;
		public bool show_guest = false;
		#endregion
		
		public GameObject scene_guest;

		/// <summary>
		/// Holds the cmd of the button under the touch when it began. The action fires only if the
		/// release lands on a button with the same cmd, so a press that drags off to another button
		/// does nothing.
		/// </summary>
		protected string touch_cache = string.Empty;

		#region Ads View
		public Transform ad_slider;
		public ViewItem[] ads_view_item;
		public bool is_ad_open = false;
		public bool is_gg_ad_wall_open = false;
		#endregion

		#region Privacy
		public bool term_of_service_shown = false;
		public GameObject term_of_service;
		#endregion

		#region Communication
		protected virtual void Raycast() {
			// Touches are ignored while GG.instance.isLoading is set.
			if (!GG.instance.isLoading && Input.touchCount > 0) {
				if (Input.touches[0].phase == TouchPhase.Ended) {
					Ray ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit)) {
						if(hit.collider.GetComponent<Button>() != null)
						if(hit.collider.GetComponent<Button>().cmd.ToString() == touch_cache) {
							// DoAction runs before Activate, so the action's state changes happen
							// first.
							DoAction(touch_cache);
							hit.collider.GetComponent<Button>().Activate();
						}
					}
					else {
						// Releasing over empty space clears the cached press.
						touch_cache = string.Empty;
					}
				}
				else if (Input.touches[0].phase == TouchPhase.Began) {
					Ray ray = cam.ScreenPointToRay(Input.GetTouch(0).position);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit)) {
						if (hit.collider.GetComponent<Button>() != null) {
							touch_cache = hit.collider.GetComponent<Button>().cmd.ToString();
						}
					}
				}
			}
		}
		
		protected virtual void UpdateParam() {
			
			// Text is copied only while input_state is name or pwd; with none, the keyboard's text
			// is not read.
			if (keyboard != null) {
				switch (input_state) {
				case InputState.name:
					input_name = keyboard.text;
					break;
				case InputState.pwd:
					input_pwd = keyboard.text;
					break;
				}
			}
			
			// Once the keyboard hides, the state returns to none, so no more text is copied and
			// the placeholders can show again.
			if (!TouchScreenKeyboard.visible) {
				input_state = InputState.none;
			}
			
			// loader_delay counts down by frame time; emission stops only once it has run out and
			// nothing is loading.
			if (GG.instance.loader_delay > 0.0f) {
				GG.instance.loader_delay -= Time.deltaTime;
			}
			else if (!GG.instance.isLoading)
				GG.instance.loader.enableEmission = false;
			
			int index = 1;
			if (isPortrait()) {
				index = 0;
			}
			// An empty field shows its placeholder, but is blanked while that field is being
			// edited.
			if (input_name == string.Empty) {
				menu_item[index].text_name.text = "Username";
				if (input_state == InputState.name)
					menu_item[index].text_name.text = string.Empty;
			}
			else{
				menu_item[index].text_name.text = input_name;
			}
			if (input_pwd == string.Empty) {
				menu_item[index].text_pwd.text = "Password";
				if (input_state == InputState.pwd)
					menu_item[index].text_pwd.text = string.Empty;
			}
			else{
				// The password is masked by length; for example, 5 characters produce GetStar(5).
				menu_item[index].text_pwd.text = GG.instance.GetStar(input_pwd.Length);
			}
		}

		/// <summary>
		/// On Android, Unity reports the back button as KeyCode.Escape.
		/// </summary>
		public void HandleAndroidBackButton() {
			if (Input.GetKeyDown(KeyCode.Escape)) {
				Debug.Log(back_button_action);
				switch (back_button_action) {
				case "close_popup":
					GG.instance.pop.okayed = true;
					break;
				case "close_main":
					GG.instance.Exit();
					break;
				case "close_guest":
					GG.instance.Open();
					break;
				case "close_keyboard":
					// Reached only after an edit action has opened the keyboard. Afterwards, back
					// closes the main menu again.
					keyboard.active = false;
					back_button_action = "close_main";
					break;
				case "":
					break;
				}
			}
		}
		#endregion

		/// <summary>
		/// Action strings come from Button.cmd through Raycast; unmatched strings do nothing. Most
		/// branches also dismiss any open keyboard.
		/// </summary>
		public virtual void DoAction(string action) {
			switch (action) {
				case "edit_name":
					TouchScreenKeyboard.hideInput = true;
					input_state = InputState.name;
					back_button_action = "close_keyboard";
					// Both edit actions clear keyboard.text, so each edit starts blank and
					// replaces the stored field.
					keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, true, true, string.Empty);
					keyboard.text = string.Empty;
					break;
				case "edit_pwd":
					TouchScreenKeyboard.hideInput = true;
					input_state = InputState.pwd;
					back_button_action = "close_keyboard";
					keyboard = TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, true, true, string.Empty);
					keyboard.text = string.Empty;
					break;
				case "sign_in":
					// The coroutine runs on this component, so it stops if this object is disabled
					// or destroyed.
					StartCoroutine(GG.instance.AuthenSSO(WWW.EscapeURL(input_name), input_pwd));
					if (keyboard != null)
					keyboard.active = false;
					break;
				case "sign_in_with_facebook":
					GG.instance.login_type = LoginType.Facebook;
					status_text = "Authenticating Facebook user.";
					GG.instance.LoginFacebook();
					GG.instance.Loading(true);
					if (keyboard != null)
						keyboard.active = false;
					break;
				case "sign_in_as_guest":
					StartCoroutine(GG.instance.AuthenGT());
					if (keyboard != null)
					keyboard.active = false;
					break;
				case "create_gg_passport":
					GG.instance.Register();
					if (keyboard != null)
					keyboard.active = false;
					break;
				case "forgot_id":
					GG.instance.ForgotPwd();
					if (keyboard != null)
					keyboard.active = false;
					break;
				case "exit":
					GG.instance.Exit();
					if (keyboard != null)
						keyboard.active = false;
					break;
				case "open":
					// Clears the ad flag before reopening through GG.
					is_ad_open = false;
					GG.instance.Open();
					if (keyboard != null)
						keyboard.active = false;
					break;
				case "next_step":
					GG.instance.CompleteGuestLogin();
					break;
				// A tap on the background only dismisses the keyboard.
				case ".bg":
					if (keyboard != null)
						keyboard.active = false;
					break;
			}
		}

		private void Update() {

			Raycast();
			UpdateParam();
			UpdatePosition();
			HandleAndroidBackButton();
		}
	 
		private void UpdatePosition() {
			if (isOpen) {
				// Only the panel for the current orientation stays active.
				menu_item[0].parent.SetActive(isPortrait());
				menu_item[1].parent.SetActive(!isPortrait());
				// The Lerp moves a fraction of the remaining distance each frame; at 60 fps that
				// is about 0.15 here and 0.1 when closing, toward a point 20 units below.
				slider.position = Vector3.Lerp(slider.position, transform.position + Vector3.zero, 9 * Time.deltaTime);
			}
			else {
				slider.position = Vector3.Lerp(slider.position, transform.position + Vector3.down * 20, 6 * Time.deltaTime);
			}
			// Both exit buttons are pinned 0.33 units left of anchor_r, keeping their own y and z.
			exit_btn.transform.position = new Vector3(anchor_r.transform.position.x - 0.33f,
				                                            exit_btn.transform.position.y,
				                                              exit_btn.transform.position.z);
			exit_btn2.transform.position = new Vector3(anchor_r.transform.position.x - 0.33f,
				exit_btn2.transform.position.y,
				exit_btn2.transform.position.z);
			
			int index = 1;
			if (isPortrait()) {
				index = 0;
			}
			// The separator shows only when the built-in sign-in and at least one other option are
			// both enabled.
			if (show_sso && (show_fb || show_guest)) {
				or[index].SetActive(true);
			}
			else {
				or[index].SetActive(false);
			}
			switch (index) {
			case 0:
				// Portrait ties items 1–3 to show_sso, 4 to show_fb and 5 to show_guest; item 0
				// and any later items are left as they are.
				menu_item[index].view_item[1].gameObject.SetActive(show_sso);
					menu_item[index].view_item[2].gameObject.SetActive(show_sso);
					menu_item[index].view_item[3].gameObject.SetActive(show_sso);
					menu_item[index].view_item[4].gameObject.SetActive(show_fb);
					menu_item[index].view_item[5].gameObject.SetActive(show_guest);
					break;
			case 1:
					menu_item[index].view_item[1].gameObject.SetActive(show_sso);
					menu_item[index].view_item[2].gameObject.SetActive(show_fb);
					menu_item[index].view_item[3].gameObject.SetActive(show_guest);
					break;
			}
			// reorder position
			float total_height = 0;
			foreach(ViewItem v in menu_item[index].view_item) {
				if (v.isActiveAndEnabled) {
					total_height += v.height;
				}
			}
			// Example: active heights 1, 1 and 2 give a total of 4 and a start of -2.66, which
			// puts the items 2.16 and 1.16 above the slider and 0.34 below it. The stack is
			// centred 0.66 above the slider.
			float last_height = -total_height / 2 - 0.66f;
			float sum_height = 0;
			for (int i = 0; i < menu_item[index].view_item.Count; i++) {
				if (menu_item[index].view_item[i].isActiveAndEnabled) {
					sum_height += menu_item[index].view_item[i].height;
					// The forward offset of 5 places the items at a fixed depth in front of the
					// slider.
					menu_item[index].view_item[i].transform.position = slider.transform.position +
																		Vector3.down * (last_height + sum_height - menu_item[index].view_item[i].height / 2) +
																		Vector3.forward * 5;
				}
			}
		}
		
		public void Open() {
			isOpen = true;
			back_button_action = "close_main";
		}
		
		public void Close() {
			isOpen = false;
			back_button_action = string.Empty;
		}
		
		/// <summary>
		/// PortraitUpsideDown counts as portrait; any other orientation value selects the landscape
		/// index 1.
		/// </summary>
		public static bool isPortrait() {
			return Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown;
		}

		/// <summary>
		/// Uses the same stacking as the menu, with a 0.93 upward shift and a depth of 10. Update
		/// does not call it, so it must be run after the ad items change.
		/// </summary>
		public void AlignAds() {
			// reorder position
			float total_height = 0;
			foreach (ViewItem v in ads_view_item) {
				if (v.isActiveAndEnabled) {
					total_height += v.height;
				}
			}
			float last_height = -total_height / 2 - 0.93f;
			float sum_height = 0;
			for (int i = 0; i < ads_view_item.Length; i++) {
				if (ads_view_item[i].isActiveAndEnabled) {
					sum_height += ads_view_item[i].height;
					ads_view_item[i].transform.position = ad_slider.transform.position +
						Vector3.down * (last_height + sum_height - ads_view_item[i].height / 2) +
						Vector3.forward * 10;
				}
			}
		}

		/// <summary>
		/// Serializable so the inspector can fill it. Of its fields, only text_name, text_pwd,
		/// parent and view_item are read here.
		/// </summary>
		[Serializable]
		public class MenuItem {
			public TextMesh text_name;
			public TextMesh text_pwd;
			public GameObject gg_logo;
			public GameObject edit_name;
			public GameObject edit_pwd;
			public GameObject sign_in;
			public GameObject facebook;
			public GameObject sign_in_as_guest;
			public GameObject manage_bar;
			public GameObject parent;
			public List<ViewItem> view_item;
		}
	}
 
}
