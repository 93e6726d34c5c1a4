/*
 * Sets up one goal row: it puts a sprite in place, writes a label and shows either a completed
 * marker or a not-completed marker. The first Configure overload works out the label as
 * "count/target" from two numbers. The second overload takes a finished label and the completion
 * flag from the caller. Every reference is null-checked, so a row without some of these parts
 * still configures.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GoalUIItem : MonoBehaviour
{
    public Image image;
    public TextMeshProUGUI countTextMeshPro;
    public GameObject completedImage;
    public GameObject notCompletedImage;

    public void Configure(Sprite sprite, int currentCount, int targetCount, bool remainCount = true)
    {
        if (image != null)
        {
            image.sprite = sprite;
        }

		// When remainCount is true (the default), count is the amount still to go. For example,
		// currentCount 3 and targetCount 10 give count 7 and the label "7/10".
		int count = currentCount;
        if (remainCount)
        {
            count = targetCount - currentCount;
        }
		
        string text = count.ToString() + "/" + targetCount.ToString();
        if (countTextMeshPro)
        {
            countTextMeshPro.text = text;
        }

		// In remainCount mode this is true only when currentCount is 0 or less. With 3 of 10,
		// count is 7, so the row shows as not completed.
		bool completed = count >= targetCount;
        if (completed)
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(true);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(false);
            }
        }
        else
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(false);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The caller supplies the label text and the completion flag, so nothing is derived here.
    /// </summary>
    public void Configure(Sprite sprite, string text, bool completed = false)
    {
        if (image != null)
        {
            image.sprite = sprite;
        }

        if (countTextMeshPro)
        {
            countTextMeshPro.text = text;
        }

        if (completed)
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(true);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(false);
            }
        }
        else
        {
            if (completedImage != null)
            {
                completedImage.gameObject.SetActive(false);
            }
            if (notCompletedImage != null)
            {
                notCompletedImage.gameObject.SetActive(true);
            }
        }
    }
}
