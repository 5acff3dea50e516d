/*
 * Hard-wraps the attached TextMesh's text once, at Start, by inserting line breaks at a fixed
 * character count.
 */
using UnityEngine;
 
namespace DraviDex {
	/*
	 * Text-mesh line forcing
	*/
	public class TextMeshFormatter: MonoBehaviour {

		private TextMesh txt;

		public TextMeshFormatter() {
		}

		private void Start() {
			txt = GetComponent<TextMesh>();
			txt.text = Format(txt.text, 40);
		}

		public string Format(string s, int line_limit) {
			int count = 0;
			for (int i = 0; i < s.Length; i++) {
				count++;
				// With a limit of 40, breaks land at indexes 39 and 79, giving 39 characters per
				// line.
				if (count >= line_limit) {
					s = s.Insert(i, "\n");
					count = 0;
				}
			}
			return s;
		}
	}
}
