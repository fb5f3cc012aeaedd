/*
 * Draws attention to an object with a marker that bobs back and forth without end. setTarget
 * parents the marker to the target, moves it to the target's origin at unit scale and stores a
 * rotation angle. Initialize starts a DOTween yoyo move, and Start calls it only if it has not
 * already run. The marker also listens for the OnGameFinished notification and destroys itself
 * when it arrives.
 */
using UnityEngine;
using DG.Tweening;

public class ClickThisIndicator : MonoBehaviour {
    public enum Direction {RIGHT, RIGHT_UP, UP, LEFT_UP, LEFT, LEFT_DOWN, DOWN, RIGHT_DOWN, CENTER}
    private Transform target;
    [SerializeField]
    private Vector2 tweenMove;
    [SerializeField]
    private bool localMove = true;
    [SerializeField]
    private float duration;
    private float rotationAngle;

    private Tween point;

    private bool initialized;

    void Start () {
        if(!initialized)
        {
            Initialize();
        }
        // Once registered, a game-finished broadcast reaches OnGameFinished and removes the
        // marker.
        NotificationCenterCS.DefaultCenter.AddObserver(this, "OnGameFinished");

    }
	
	void Update () {
    }
    public void setTarget(Transform target, float rotationAngle = 0f)
    {
        this.target = target;
        transform.SetParent(target);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        this.rotationAngle = rotationAngle;
    }
    public void setTarget(Transform target, Direction direction)
    {
        // Directions step counterclockwise in 45-degree increments from RIGHT at 0; CENTER and any
        // other value fall back to 0.
        switch(direction)
        {
            case Direction.RIGHT:
                setTarget(target, 0f);
                break;
            case Direction.RIGHT_UP:
                setTarget(target, 45f);
                break;
            case Direction.UP:
                setTarget(target, 90f);
                break;
            case Direction.LEFT_UP:
                setTarget(target, 135f);
                break;
            case Direction.LEFT:
                setTarget(target, 180f);
                break;
            case Direction.LEFT_DOWN:
                setTarget(target, 225f);
                break;
            case Direction.DOWN:
                setTarget(target, 270f);
                break;
            case Direction.RIGHT_DOWN:
                setTarget(target, 315f);
                break;
            default:
                setTarget(target, 0f);
                break;
        }
    }
    public void Initialize()
    {
        if(localMove)
        {
            // A loop count of -1 repeats forever, and Yoyo moves to tweenMove and back on each
            // cycle; tweenMove is the end position itself, in local or world space, not an offset.
            transform.DOLocalMove(tweenMove, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);
        }
        else
        {
            transform.DOMove(tweenMove, duration).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.OutSine);
        }
        // The flag is set after the tween starts so that Start does not begin a second tween when
        // Initialize was called first.
        initialized = true;

    }

    public void Finish()
    {
        Destroy(gameObject);
    }

    public void OnGameFinished()
    {
        Finish();
    }
}
