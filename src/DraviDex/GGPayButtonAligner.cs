/*
 * Arranges up to three buttons (index 0 coin, 1 more, 2 the store button) evenly around this
 * transform. Init records which ones are shown and deactivates the rest; Update then repositions
 * the shown ones every frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DraviDex
{
	public class GGPayButtonAligner : MonoBehaviour {

		public GameObject[] buttons;

		public float size_x;
		public float size_y;

		List<GameObject> button_to_align;

		public void Init(bool coin, bool more, bool google)
		{
			Debug.Log("" + coin + "|" + more + "|" + google);

			button_to_align = new List<GameObject>();
			button_to_align.Clear();

			if(coin)
			{
				// A button that an earlier Init deactivated is only added to the list here and is
				// not reactivated.
				button_to_align.Add(buttons[0]);
			}
			else
			{
				buttons[0].SetActive(false);
			}
			
			if(more)
			{
				button_to_align.Add(buttons[1]);
			}
			else
			{
				buttons[1].SetActive(false);
			}
			
			if(google)
			{
				button_to_align.Add(buttons[2]);
			}
			else
			{
				buttons[2].SetActive(false);
			}

		}
		
		void Update()
		{
			if (button_to_align != null)
			{
				int button_count = button_to_align.Count;

				float total_size_x = size_x*button_count;
				float total_size_y = size_y*button_count;

				// The offset centres the row on this transform. With size_x 2 and 3 buttons,
				// total_size_x is 6 and offset_x is 2, so the buttons sit at x −2, 0 and 2.
				float offset_x = total_size_x/2 - size_x/2;
				float offset_y = total_size_y/2 - size_y/2;

				for (int i = 0; i < button_to_align.Count; i++)
				{
					// Steps are taken along both axes at once, so nonzero size_x and size_y give a
					// diagonal; setting one of them to 0 gives a straight row or column.
					button_to_align[i].transform.position
						= transform.position
						+ Vector3.down*size_y*i                 //Base on Y
						+ Vector3.right*size_x*i                //Base on X
						- Vector3.down*offset_y
						- Vector3.right*offset_x;
				}
			}


		}
		
	}

}
