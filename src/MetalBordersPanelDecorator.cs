/*
 * Decorates the upper, down, left and right decorator arrays in that order.
 */
using UnityEngine;  

public class MetalBordersPanelDecorator : PanelDecorator
{
	#region Private Methods

    protected override void Decorate()
    {
        DecorateArray(upperDecorators);
        DecorateArray(downDecorators);
        DecorateArray(leftDecorators);
        DecorateArray(rightDecorators);
    } 

	#endregion
}
