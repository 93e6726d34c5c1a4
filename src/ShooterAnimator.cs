/*
 * After the base init, hands this animator to the travel and shoot helpers, so both fields need to
 * be assigned.
 */
using UnityEngine;

public class ShooterAnimator : CharacterAnimator
{

    public TravelAnimHelper travelAnim;
    public ShootAnimHelper shootAnim;

    public override void InitController()
    {
        base.InitController();

        travelAnim.Init(this);
        shootAnim.Init(this);
    }


}
