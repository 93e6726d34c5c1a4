/*
 * Animates a reward object from where it appears to the matching icon of the current
 * DroidBayWindow, then signals the caller through a callback. MoveTo reads the timing and easing
 * for the case into data, then sends control to one of eight path methods chosen by case. Most
 * paths shrink the object while it follows a curved three-point tween, the chest power-up path
 * only tweens it, and the gems paths shrink it in place while a spawned particle effect makes the
 * trip. Destinations are the window's icon transforms, projected through the UI camera's screen
 * space into this object's camera world space.
 */
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.RewardsSystem.Rewards;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;

public class BaseReward : MonoBehaviour
{
    /// <summary>
    /// Each value pairs a reward kind with where it starts (a UI screen or a chest); None has no
    /// path and DooberingEditConfig entries are matched against these values.
    /// </summary>
    public enum Cases
    {
        None,
        GemsFromUi, LivesFromUi, CharactersFromUi, PowerUpFromUi,
        GemsFromChest, LivesFromChest, CharactersFromChest, PowerUpFromChest
    }

    public string Family => family;

    public string RewardName => rewardName;

    /// <summary>
    /// Only derived classes can assign these; RewardName is compared with "Gems" to decide whether
    /// an FX manager prefab is loaded.
    /// </summary>
    protected string family;
    protected string rewardName;

    #region Responsibility
    /// <summary>
    /// Written by MoveTo and read by every path helper, so the helpers depend on MoveTo having run
    /// first for the same case.
    /// </summary>
    private DooberingEditConfig.DooberingConfiguration data;

    /// <summary>
    /// For Cases.None no branch matches, nothing animates and _onDone is never called.
    /// </summary>
    public void MoveTo(DooberingEditConfig _config, Cases _exitUI, Camera _thisCamera, System.Action _onDone)
    {
        data = _config.GetConfig(_exitUI);
        Camera _targetCamera = GetTargetCamera(_exitUI, _thisCamera);

        if (_exitUI == Cases.PowerUpFromUi)
        {
            DoUiPowerUpPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.PowerUpFromChest)
        {
            DoChestPowerUpPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.GemsFromUi)
        {
            DoUiGemsPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.GemsFromChest)
        {
            DoChestGemsPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.LivesFromUi)
        {
            DoUiBatteryPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.LivesFromChest)
        {
            DoChestBatteryPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.CharactersFromUi)
        {
            DoUiCharacterPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
        else if (_exitUI == Cases.CharactersFromChest)
        {
            DoChestCharacterPath(_exitUI, _thisCamera, _targetCamera, _onDone);
        }
    }

    /// <summary>
    /// Unlike the other non-gem paths, the object keeps its scale here and only travels.
    /// </summary>
    private void DoChestPowerUpPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        Vector3 _finalPosition = GetFinalPosition(_exitUI, _thisCamera, _targetCamera);

        DoPath(_finalPosition
        , UnityEngine.Random.Range(data.traslationTime, (data.traslationTime + .3f))
        , data.deviation
        , data.traslationEaseCurve
        , _onDone);
    }

    /// <summary>
    /// The reward itself does not travel on the gems paths; the particle effect carries the motion
    /// and receives _onDone.
    /// </summary>
    private void DoChestGemsPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndLaunchFX(_exitUI, _thisCamera, _targetCamera, _onDone);
    }


    /// <summary>
    /// The battery, character and UI power-up paths all share the same scale-and-travel behaviour.
    /// </summary>
    private void DoChestBatteryPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndTraslate(_exitUI, _thisCamera, _targetCamera, _onDone);
    }

    private void DoChestCharacterPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndTraslate(_exitUI, _thisCamera, _targetCamera, _onDone);
    }

    private void DoUiPowerUpPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndTraslate(_exitUI, _thisCamera, _targetCamera, _onDone);
    }


    private void DoUiGemsPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndLaunchFX(_exitUI, _thisCamera, _targetCamera, _onDone);
    }

    private void DoUiBatteryPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndTraslate(_exitUI, _thisCamera, _targetCamera, _onDone);
    }
    private void DoUiCharacterPath(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        ScaleDownAndTraslate(_exitUI, _thisCamera, _targetCamera, _onDone);
    }

    /// <summary>
    /// The scale and path tweens start together and run independently; _onDone fires when the path
    /// finishes, even if scaleTime is longer. A localScale of (2,2,2) with finalScale 0.5 shrinks
    /// to (1,1,1).
    /// </summary>
    private void ScaleDownAndTraslate(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        DoScaleDown(this.transform.localScale * data.finalScale, data.scaleTime);
        Vector3 _finalPosition = GetFinalPosition(_exitUI, _thisCamera, _targetCamera);

        DoPath(_finalPosition
            , data.traslationTime
            , data.deviation
            , data.traslationEaseCurve
            , _onDone);
    }

    private void ScaleDownAndLaunchFX(Cases _exitUI, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        DoScaleDown(this.transform.localScale * data.finalScale, data.scaleTime);
        LaunchParticleFx(_exitUI, GetFXManagerPrefab(), _thisCamera, _targetCamera, _onDone);
    }

    /// <summary>
    /// Projects the icon's world position to screen pixels with the target camera, then back into
    /// world space with this object's camera.
    /// </summary>
    private Vector3 GetFinalPosition(Cases _exitUI, Camera _thisCamera, Camera _targetCamera)
    {
        if (_exitUI == Cases.PowerUpFromChest)
        {
            // Here z stays the icon's depth from the target camera, which becomes the distance in
            // front of this camera.
            Vector3 _destinationScreenPosition = _targetCamera.WorldToScreenPoint(this.GetDestination(_exitUI).position);
            Vector3 _finalPos = _thisCamera.ScreenToWorldPoint(_destinationScreenPosition);
            return _finalPos;
        }
        else if (_exitUI == Cases.CharactersFromChest)
        {
            Vector3 _destinationScreenPosition = _targetCamera.WorldToScreenPoint(this.GetDestination(_exitUI).position);
            // A screen z of 1 places the result one world unit in front of this camera, whatever
            // the icon's depth was.
            _destinationScreenPosition = new Vector3(_destinationScreenPosition.x, _destinationScreenPosition.y, 1f);
            Vector3 _finalPos = _thisCamera.ScreenToWorldPoint(_destinationScreenPosition);
            return _finalPos;
        }
        else if (_exitUI == Cases.GemsFromChest)
        {
            Vector3 _destinationScreenPosition = _targetCamera.WorldToScreenPoint(this.GetDestination(_exitUI).position);
            _destinationScreenPosition = new Vector3(_destinationScreenPosition.x, _destinationScreenPosition.y, 1f);
            Vector3 _finalPos = _thisCamera.ScreenToWorldPoint(_destinationScreenPosition);
            return _finalPos;
        }
        else if (_exitUI == Cases.LivesFromChest)
        {
            Vector3 _destinationScreenPosition = _targetCamera.WorldToScreenPoint(this.GetDestination(_exitUI).position);
            Vector3 _finalPos = _thisCamera.ScreenToWorldPoint(_destinationScreenPosition);
            return _finalPos;
        }
        else
        {
            Vector3 _destinationScreenPosition = _targetCamera.WorldToScreenPoint(this.GetDestination(_exitUI).position);
            _destinationScreenPosition = new Vector3(_destinationScreenPosition.x, _destinationScreenPosition.y, 1f);
            Vector3 _finalPos = _thisCamera.ScreenToWorldPoint(_destinationScreenPosition);
            return _finalPos;
        }
    }

    /// <summary>
    /// The target camera always comes from the window manager's canvas; neither argument affects
    /// the result.
    /// </summary>
    private Camera GetTargetCamera(Cases _exitUI, Camera _thisCamera)
    {
        return Singleton<WindowManager>.Instance.Canvas.worldCamera;
    }

    private void DoScaleDown(Vector3 _finalScale, float _time)
    {
        // InSine starts slowly and speeds up, so most of the shrink happens near the end of the
        // tween.
        this.gameObject.transform.DOScale(_finalScale, _time).SetEase(Ease.InSine);
    }

    /// <summary>
    /// Curves the path sideways by adding a control point off the straight line. Example: from
    /// (0,0,0) to (4,0,0) with deviation 0.5, the direction is (1,0,0), its perpendicular is
    /// (0,1,0), scaled by 4 * 0.5 gives the point (0,2,0).
    /// </summary>
    private void DoPath(Vector3 _target, float _time, float _deviation, Ease _ease, System.Action _onDone = null)
    {
        Vector3 _v = _target - this.transform.position;
        Vector3 _d = _v.normalized;
        // Swapping x and y with a sign change rotates the direction 90 degrees in the XY plane; z
        // is kept. A negative deviation bends to the other side.
        _d = new Vector3(-_d.y, _d.x, _d.z) * _v.magnitude * _deviation + this.transform.position;

        // Catmull-Rom passes through all three points, so the object really reaches the offset
        // point before turning toward the target.
        this.gameObject.transform.DOPath(new Vector3[] { this.transform.position, _d, _target }, _time, PathType.CatmullRom, PathMode.Full3D).SetEase(_ease)
            .OnComplete(delegate {
                if (_onDone != null)
                    _onDone();
            });

    }

    private Transform GetFXManagerPrefab()
    {
        // Any other reward name yields no prefab.
        if (this.RewardName == "Gems")
        {
            return Resources.Load<Transform>("Game/Items/Gems_Chest_Reward");
        }
        return null;
    }

    /// <summary>
    /// Reads the icon from the current window's configurator; the as cast gives null when that
    /// configurator is not a DroidBayWindow. Cases.None returns null.
    /// </summary>
    private Transform GetDestination(Cases _exitUI)
    {
        if (_exitUI == Cases.GemsFromUi || _exitUI == Cases.GemsFromChest)
            return (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).shardIconTransform;

        if (_exitUI == Cases.LivesFromUi || _exitUI == Cases.LivesFromChest)
            return (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).batteriesIconTransform;

        if (_exitUI == Cases.CharactersFromUi || _exitUI == Cases.CharactersFromChest)
            return (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).albumIconTransform;

        if (_exitUI == Cases.PowerUpFromUi || _exitUI == Cases.PowerUpFromChest)
            return (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).powerUpIconTransform;

        return null;
    }

    private void LaunchParticleFx(Cases _exitUI, Transform _prefab, Camera _thisCamera, Camera _targetCamera, System.Action _onDone)
    {
        // Spawning as a child with zero local position places the effect exactly on the reward,
        // then detaching keeps it there in world space while the reward shrinks or is destroyed.
        Transform _instance = Instantiate(_prefab, this.transform);
        _instance.transform.localPosition = Vector3.zero;
        _instance.transform.SetParent(null);

        List<Transform> _listOfFxToInstantiate = new List<Transform>();
        // Only gem cases get a prefab here, so other cases put null in the list.
        _listOfFxToInstantiate.Add(GetRewardFxPrefab(_exitUI));
        InstantiateMovingFx(_exitUI, _instance, _listOfFxToInstantiate);

        MoveFxObject(_exitUI, _instance, _thisCamera, _targetCamera, _onDone);
    }

    private Transform GetRewardFxPrefab(Cases _exitUI)
    {
        if (_exitUI == Cases.GemsFromUi || _exitUI == Cases.GemsFromChest)
            return Resources.Load("High_Reward_Gems_Chest", typeof(Transform)) as Transform;

        return null;
    }

    /// <summary>
    /// Only gem cases hand the list to the manager's SendParticleToUI component; other cases spawn
    /// nothing.
    /// </summary>
    private void InstantiateMovingFx(Cases _exitUI, Transform manager, List<Transform> fxObjects)
    {
        if (_exitUI == Cases.GemsFromUi || _exitUI == Cases.GemsFromChest)
            manager.GetComponent<SendParticleToUI>().InstantiateObjects(fxObjects);
    }

    private void MoveFxObject(Cases _exitUI, Transform manager, Camera _thisCamera, Camera _targetCamera, System.Action onDone)
    {
        if (_exitUI == Cases.GemsFromUi || _exitUI == Cases.GemsFromChest)
            manager.GetComponent<SendParticleToUI>().MoveObject(GetDestination(_exitUI), _thisCamera, _targetCamera, () => onDone());
    }
    #endregion
}
