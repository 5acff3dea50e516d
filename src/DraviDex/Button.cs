using System.Collections;
using UnityEngine;

namespace DraviDex {
	/*
	 * 3D button of the GG login view: ViewController does the action named by cmd, then Activate gives the press feedback
	*/
	public class Button: MonoBehaviour {

		public Command cmd;
		private Vector3 scale = Vector3.zero;

		public void Activate() {
			if (scale == Vector3.zero)
				scale = transform.localScale;
			StopAllCoroutines();
			StartCoroutine(Press());
		}

		private IEnumerator Press() {
			transform.localScale = scale * 0.9f;
			yield return new WaitForSeconds(0.1f);
			transform.localScale = scale;
		}

		public enum Command {
			edit_name,
			edit_pwd,
			sign_in,
			sign_in_with_facebook,
			sign_in_as_guest,
			create_gg_passport,
			forgot_id,
			exit,
			open,
			next_step
		}
	}
}
