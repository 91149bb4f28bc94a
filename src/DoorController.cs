/*
 * Opens a door when its ActivationController reports every trigger pressed and its optional lock
 * is open, and closes it otherwise. Start captures the closed pose and derives the open pose. Each
 * Update first checks for a change in open state and, on a change, starts a DoorAnimation from the
 * current pose. It then applies that animation and drops it once complete. Timing uses
 * LevelLooper.time, and a level reset snaps the door to the closed pose.
 */
using UnityEngine;

[RequireComponent(typeof(ActivationController))]
public class DoorController : MonoBehaviour
{
    [Header("Opening Behavior")]
    [Tooltip("Translation the door performs when it opens")]
    [SerializeField] private Vector3 _openTranslation = Vector3.zero;
    [Tooltip("Rotation the door performs when it opens")]
    [SerializeField] private Vector3 _openRotation = Vector3.zero;
    [Tooltip("Time it takes to open the door")]
    [SerializeField] private float _openDuration = 0.75f;
    [Header("Lock")]
    [Tooltip("Lock for the door")]
    [SerializeField] private LockController _lock;

    /// <summary>
    /// An eased move between two poses, timed from the LevelLooper.time at construction.
    /// </summary>
    private class DoorAnimation
    {
        private Vector3 _startPosition;
        private Vector3 _endPosition;
        private Quaternion _startRotation;
        private Quaternion _endRotation;
        private float _duration;
        private float _startTime;

        public DoorAnimation(Vector3 aStartPos, Vector3 aEndPos, Quaternion aStartRot, 
                             Quaternion aEndRot, float aDuration)
        {
            _startPosition = aStartPos;
            _endPosition = aEndPos;
            _startRotation = aStartRot;
            _endRotation = aEndRot;
            _duration = aDuration;
            _startTime = LevelLooper.time;
        }

        public float Elapsed()
        {
            return LevelLooper.time - _startTime;
        }

        float Ease()
        {
            // t is the fraction of the duration elapsed, clamped so the pose holds at the end.
            // Halfway through, a t of 0.5 gives 0.75 of the way.
            float t = Mathf.Clamp((LevelLooper.time - _startTime) / _duration, 0.0f, 1);
            return 1 - (1 - t) * (1 - t); // easeOutQuad
        }

        public Vector3 Position()
        {
            return Vector3.Lerp(_startPosition, _endPosition, Ease());
        }

        public Quaternion Rotation()
        {
            return Quaternion.Lerp(_startRotation, _endRotation, Ease());
        }

        public bool Complete()
        {
            return LevelLooper.time - _startTime > _duration;
        }
    }

    ActivationController        _activation;

    Vector3                     _closedPosition;
    Vector3                     _openPosition;
    Quaternion                  _closedOrientation;
    Quaternion                  _openOrientation;

    bool                        _wasOpen;
    DoorAnimation               _animation;

    bool isOpen { get { return !isLocked && _activation.isAllTriggersActive; } }
    /// <summary>
    /// With no lock assigned, the door is never locked.
    /// </summary>
    bool isLocked { get { return _lock ? _lock.isLocked : false; } }


    void Open()
    {
        // Acting only on a change keeps the animation from restarting every frame.
        if(isOpen != _wasOpen)
        {
            if (isOpen)
            {
                StartAnimation(_openPosition, _openOrientation);
            }
            else
            {
                StartAnimation(_closedPosition, _closedOrientation);
            }
        }

        _wasOpen = isOpen;
    }

    void StartAnimation(Vector3 aDestPos, Quaternion aDestRot)
    {
        float initialOpenDuration = _openDuration;

        // The new move lasts as long as the old one had run: closing after 0.3 s of a 0.75 s
        // opening takes 0.3 s from the current pose. A finished animation is cleared, so the full
        // _openDuration applies again.
        if (_animation != null && _animation.Elapsed() > 0) // Reverse animation if it's already in progress
            initialOpenDuration = _animation.Elapsed(); // start from wherever it currently is

        _animation = new DoorAnimation(transform.localPosition, aDestPos, transform.localRotation, aDestRot,
                                       initialOpenDuration);
    }

    void HandleReset()
    {
        transform.localPosition = _closedPosition;
        transform.localRotation = _closedOrientation;
    }

    void Start()
    {
        _activation = GetComponent<ActivationController>();

        _closedPosition = transform.localPosition;
        _openPosition = _closedPosition + _openTranslation;
        _closedOrientation = transform.localRotation;
        // The open rotation is applied in the door's own frame: (0, 90, 0) turns it 90 degrees
        // about its closed local y axis.
        _openOrientation = (_closedOrientation * Quaternion.Euler(_openRotation)).normalized;

        LevelLooper.AddResetHandler(HandleReset);
    }

    void Update()
    {
        // Open runs first, so an animation started this frame is applied in the same frame.
        Open();

        if(_animation != null)
        {
            transform.localPosition = _animation.Position();
            transform.localRotation = _animation.Rotation();

            if (_animation.Complete())
                _animation = null;
        }
    }
}
