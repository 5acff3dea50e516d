/*
 * Shows a modal message with either one button or two buttons. Pop resets return_value, wraps the
 * text and starts Show, which sets the scale for the orientation, grows the z scale toward 5 and
 * keeps GGPay.is_loading true. Once return_value becomes nonzero, Show hides the buttons and
 * starts Close, which shrinks the popup to zero and clears is_loading 0.16 seconds later.
 */
using UnityEngine;
using System.Collections;

namespace DraviDex
{
    public class GGPayPopup : MonoBehaviour
    {
        public GameObject single_button;
        public GameObject two_button;

        public TextMesh description_text;

        public float delay;

        public Transform scaler;

        /// <summary>
        /// 0 means no answer yet; GGPayItem treats 2 as confirmation and any other nonzero value as
        /// refusal.
        /// </summary>
        public int return_value = 0;

        public void Pop(string description, bool single_mode = false)
        {
            return_value = 0;
            
            description_text.text = ChopText(description);

            single_button.SetActive(single_mode);
            two_button.SetActive(!single_mode);

            // Stops a Show or Close still in progress so the new message takes over; a stopped
            // Close never clears is_loading, but the new Show sets it again.
            StopAllCoroutines();
            delay = 2f; 
            StartCoroutine(Show());
        }

        IEnumerator Show()
        {
            if ( !ViewController.isPortrait() )
            {
                scaler.transform.localScale = Vector3.one * 1.6f;
            }
            else
            {
                scaler.transform.localScale = Vector3.one;
            }

            float adder = 0.22f;
            float muller = 2f;
            while (return_value == 0)
            {
                // Set on each pass so that GGPayItem ignores taps for as long as the popup waits.
                GGPay.instance.is_loading = true;
                delay -= Time.deltaTime;

                if (transform.localScale.z < 5)
                {
                    // Starting from 0, the z scale goes 0.22, 0.66, 1.54, 3.3, and the next value
                    // of 6.82 is clamped to 5; x and y stay fixed at 66 and 13.
                    transform.localScale = new Vector3(66, 13, ((adder + transform.localScale.z * muller) > 5) ? 5 : adder + transform.localScale.z * muller);
                }
                yield return new WaitForSeconds(0.016f);
            }
            single_button.SetActive(false);
            two_button.SetActive(false);
            StartCoroutine(Close());

        }

        IEnumerator Close()
        {
            while (transform.localScale.z > 0.1f)
            {
                // Halving from 5 gives 2.5, 1.25, 0.625, 0.3125, 0.156 and 0.078; the loop then
                // ends and z is set to 0.
                transform.localScale = new Vector3(66, 13, transform.localScale.z * 0.5f);
                yield return new WaitForSeconds(0.016f);
            }
            transform.localScale = new Vector3(66, 13, 0);
            yield return new WaitForSeconds(0.16f);
            GGPay.instance.is_loading = false;
        }

        public string ChopText(string txt )
        {
            int j = 0;

            // The loop condition reads the current length, so inserted line breaks extend the
            // loop. A 30-character text becomes 25 characters, a line break and 5 characters;
            // texts of 25 characters or fewer are returned unchanged.
            for (int i = 1; i < txt.Length; i++)
            {
                if (i % 25 == 0)
                {
                    txt = txt.Insert(i + j, "\n");
                }
                
            }
            return txt;
        }

     
    }
}
