/*
 * Consumes one life through the health controller each time the A key goes down.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class TestDecreaseLife : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.A))
        {
            DordaTo.Instance.healthController.ConsumeLife();
        }
    }
}
