/*
 * Drives the prize wheel. The player can drag it round, and either a fast release or the spinner
 * button starts one scripted spin that always ends on the sector mapped from category. While
 * animation_running is set, Update reads the background's rotation every frame to find speed and
 * direction, and it kicks the pointer (spinner) and plays a tick at each sector boundary.
 * signalOnAnimationStarted fires at once when the spin begins. When the spin tween ends,
 * onWheelStop pops the category icon, and signalOnWheelEnd fires 0.8 s later.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wheel : MonoBehaviour
{
    const int WHEEL_SECTIONS = 8;

    [Header ("Components")][SerializeField]
    UTweenManager tween;
    [SerializeField]
    UTweenable wheelBackground;
    [SerializeField]
    UTweenable spinner;
    [SerializeField]
    List <UTweenable> categoryIcons;
    [SerializeField]
    GGButton spinnerButton;

    [Header("Sounds")][SerializeField]
    AudioClip spinnerSound;
    [SerializeField]
    AudioClip categorySelectSound;

    [System.NonSerialized]
    public int category;

    [System.NonSerialized]
    public SignalVoid signalOnWheelEnd = new SignalVoid();
    [System.NonSerialized]
    public SignalVoid signalOnAnimationStarted = new SignalVoid();

    /// <summary>
    /// Sign of the last observed rotation. It starts negative, so a spin started by the button with
    /// no drag turns in the negative direction.
    /// </summary>
    int _wheel_direction = -1;

    Transform _transform;

    /// <summary>
    /// Starts at the last sector, so a first change to sector 0 counts as a forward step.
    /// </summary>
    int _old_sector = WHEEL_SECTIONS - 1;

    bool animation_running;

    float _fortune_previous_angle;

    float _wheel_speed;

    bool wheel_started;

    bool is_touch_active;

    bool _is_tracking_touch = true;

    Vector2 _touch_position;

    bool _spinner_enabled = true;

    void Start()
    {
        _transform = transform;
        spinnerButton.signalOnClick.AddListener ( onWheelClick );
    }

    public void startLoadingNoAnimation ()
    {
        setEnabled ( false );
        _is_tracking_touch = false;

        animation_running = true;
    }

    public void startLoadingAnimation()
    {
        startLoadingNoAnimation ();

        tween.runAction(
            wheelBackground,
            UTweenAction.RepeatForever(
                UTweenAction.Ease ( Easing.EaseOut, UTweenAction.RotateBy( 2.0f, -360 ) ) ) );
    }



    int getSector ( float angle )
    {
        // Normalises the angle to 0..360 and splits it into 45° sectors: -10 becomes 350, which is
        // sector 7, and 100 gives sector 2.
        angle = Mathf.DeltaAngle ( 0.0f, angle );
        if ( angle < 0.0f )
        {
            angle += 360.0f;
        }

        return (int) Mathf.Floor( angle / ( 360.0f/(float)WHEEL_SECTIONS ) );
    }

    Vector2 getTouchPoint()
    {
        // Uses NGUI's last touch world position relative to the wheel, so angles are measured
        // around its pivot.
        Vector3 mousePositionWorld = UICamera.lastWorldPosition;
        Vector3 mousePositionLocal = _transform.InverseTransformPoint ( mousePositionWorld );
        return new Vector2 ( mousePositionLocal.x, mousePositionLocal.y );
    }

    /// <summary>
    /// NGUI press and drag messages are ignored once tracking is off, and a press starts a drag
    /// only when none is active.
    /// </summary>
    void OnPress(bool pressed)
    {
        if ( _is_tracking_touch )
        {
            if ((pressed) && (is_touch_active == false))
            {
                touchStarted();
            }
            else if ((!pressed) && (is_touch_active))
            {
                touchEnded();
            }
        }
    }

    void OnDrag ( Vector2 delta )
    {
        if ( _is_tracking_touch )
        {
            if ( is_touch_active )
            {
                touchMoved ();
            }
        }
    }

    void touchStarted()
    {
        Vector2 touchPoint = getTouchPoint ();

        animation_running = true;

        is_touch_active = true;

        _wheel_speed = 0.0f;

        _wheel_direction = 1;

        _touch_position = touchPoint;
    }

    void touchEnded()
    {
        animation_running = false;
        is_touch_active = false;

        // Speed is Update's last per-frame measure in degrees per second, capped at 500. A release
        // above 200 hands over to the scripted spin; a slower one just stops.
        if ( _wheel_speed > 200.0f )
        {
            startWheelAnimation ();
        }
    }

    float getFortuneAngle( Vector2 a, Vector2 b )
    {
        // This dot product equals minus the 2D cross product of a and b. A counter-clockwise move
        // from a to b therefore gives a negative value and a positive angle, while Vector2.Angle
        // on its own is unsigned, 0 to 180.
        float cross_product = Vector2.Dot( a, new Vector2(-b.y, b.x));
        float angle = Vector2.Angle ( a, b );
        if ( float.IsNaN ( angle ) )
        {
            return 0.0f;
        }

        if ( cross_product < 0 )
        {
            return angle;
        }
        else if ( cross_product > 0 )
        {
            return -angle;
        }

        return 0.0f;
    }

    void touchMoved()
    {
        Vector2 touchPoint = getTouchPoint ();

        Vector2 previuos_point = _touch_position;
        _touch_position = touchPoint;

        float fortuneMove = getFortuneAngle ( previuos_point, touchPoint );

        float currentRotation = wheelBackground.getRotation ();
        wheelBackground.setRotation ( currentRotation+fortuneMove );
    }


    void OnDisable ()
    {
        animation_running = false;
    }

    void Update()
    {
        if ( animation_running == false )
        {
            return;
        }

        float deltaTime = Time.deltaTime;

        float wheelAngle = wheelBackground.getRotation();
        float spinnerAngle = spinner.getRotation();

        // The shortest signed change since the last frame: its sign sets the direction and its
        // size over deltaTime sets the speed, so 5° in 0.02 s is 250°/s.
        float delta_angle = Mathf.DeltaAngle( _fortune_previous_angle, wheelAngle );
        if ( delta_angle > 0.0f )
        {
            _wheel_direction = 1;
        }
        else if ( delta_angle < 0.0f )
        {
            _wheel_direction = -1;
        }
        _fortune_previous_angle = wheelAngle;
        float speed = Mathf.Abs(delta_angle)/deltaTime;

        const float SPEED_LIMIT = 500.0f;

        if ( speed > SPEED_LIMIT )
        {
            speed = SPEED_LIMIT;
        }

        _wheel_speed = speed;

        int old_sector = _old_sector;
        // The pointer's own tilt is subtracted, so the sector is read where the spinner actually
        // points.
        int new_sector = getSector( wheelAngle-spinnerAngle );

        if ( old_sector != new_sector )
        {
            int direction = -1;

            // Only a step from sector n to n+1 counts as forward, with 7 to 0 wrapping; any other
            // change, including a jump over several sectors, counts as backward.
            if ( ( old_sector + 1 ) % 8 == new_sector )
            {
                direction = 1;
            }

            // A crossing against the measured rotation direction is ignored, and _old_sector keeps
            // its value.
            if ( direction == _wheel_direction )
            {
                _old_sector = new_sector;

                const float SPINNER_MOVE_DURATION_RATIO = 0.05f;

                float delta_spinner = SPINNER_MOVE_DURATION_RATIO*direction;

                float MAX_SPINNER_MOVE = SPEED_LIMIT*delta_spinner*2.0f;


                float move_spinner = speed*delta_spinner;

                float new_spinner_angle   = spinnerAngle + move_spinner;

                // Worked example: at speed 500 with direction 1 and the pointer at 0, the kick is
                // 25° against a 50° limit. The squared ratio (25/50)² = 0.25 damps it to 18.75°.
                // The cap of 0.95 always leaves at least 5% of the kick.
                float spinner_angle_ratio = new_spinner_angle/MAX_SPINNER_MOVE;
                spinner_angle_ratio *= spinner_angle_ratio;

                if ( spinner_angle_ratio < 0.0f )
                {
                    spinner_angle_ratio = 0.0f;
                }

                if ( spinner_angle_ratio > 0.95f )
                {
                    spinner_angle_ratio = 0.95f;
                }

                new_spinner_angle = spinnerAngle + move_spinner*(1.0f-spinner_angle_ratio);

                tween.stopAllActions(spinner);
                // Any running pointer tween is replaced: the pointer eases to the new angle in
                // 0.05 s, then returns to 0 over 0.3 s.
                tween.runAction ( spinner, UTweenAction.Ease ( Easing.EaseOut, UTweenAction.RotateTo( SPINNER_MOVE_DURATION_RATIO, new_spinner_angle ) ).then (UTweenAction.RotateTo(SPINNER_MOVE_DURATION_RATIO*6.0f, 0) ) );

                // Tick volume grows with speed and is full from 250°/s upward; at 100°/s it is
                // 0.4.
                float volume_ratio = speed*2.0f/SPEED_LIMIT;
                const float MAX_VOLUME = 1.0f;
                if ( volume_ratio > MAX_VOLUME )
                {
                    volume_ratio = MAX_VOLUME;
                }

                NGUITools.PlaySound( spinnerSound, volume_ratio  );
            }
        }
    }




    float getSectorCenter ( int number )
    {
        // Gives the centre of a sector as a wheel rotation: sector 7 gives +22.5, 0 gives -22.5
        // and 6 gives -292.5.
        return -((number+1)%WHEEL_SECTIONS-0.5f)*(360.0f/(float)WHEEL_SECTIONS);
    }


    /// <summary>
    /// Maps a category c in 0..7 to sector 7 - c; any other value gives sector 0.
    /// </summary>
    static int sectorByCategory( int category )
    {
        if ( category == 1 )
        {
            return 6;
        }
        else if ( category == 2 )
        {
            return 5;
        }
        else if ( category == 3 )
        {
            return 4;
        }
        else if ( category == 4 )
        {
            return 3;
        }
        else if ( category == 5 )
        {
            return 2;
        }
        else if ( category == 6 )
        {
            return 1;
        }
        else if ( category == 7 )
        {
            return 0;
        }
        else if ( category == 0 )
        {
            return 7;
        }

        return 0;
    }

    public void startWheelAnimation()
    {
        // Only the first call on a wheel instance spins; later calls, from the button or a
        // release, return at once.
        if ( wheel_started )
        {
            return;
        }

        wheel_started = true;

        setEnabled(false);

        _is_tracking_touch = false;

        signalOnAnimationStarted.Invoke ();

        // The landing offset stays inside the sector: 45 × 0.3 = 13.5 rounds to 14, so the wheel
        // stops within 14° either side of the centre of a 45° sector.
        float randAngle = Mathf.Round(360.0f/(float)WHEEL_SECTIONS*0.3f);

        float randomAngleSpinner = Random.Range ( -randAngle, randAngle );

        float currentAngle = wheelBackground.getRotation ();
        float categoryAngle = getSectorCenter( sectorByCategory ( category ) ) + randomAngleSpinner;

        float deltaAngle = Mathf.DeltaAngle( 0, currentAngle );

        if ( deltaAngle < 0.0f )
        {
            deltaAngle += 360.0f;
        }

        wheelBackground.setRotation ( deltaAngle );
        currentAngle = deltaAngle;

        float wheelRotateAngle = Mathf.DeltaAngle( currentAngle, categoryAngle );

        if ( wheelRotateAngle < 0.0f )
        {
            wheelRotateAngle += 360.0f;
        }

        // At least five full turns are added in the current direction. From 0 with category 1 the
        // target is -292.5 and wheelRotateAngle is 67.5, so the move is 1867.5° forward or
        // -2092.5° backward; both end at 67.5.
        float move_angle = 1800.0f+wheelRotateAngle;

        if ( _wheel_direction < 0 )
        {
            move_angle = -1800.0f-(360.0f-wheelRotateAngle);
        }

        // Duration grows with distance at 240° per second before easing, so 1867.5° takes about
        // 7.8 s.
        float time = Mathf.Abs ( move_angle )*5.0f/1200.0f;

        float new_angle = currentAngle+move_angle;

        animation_running = true;

        AnimationCurve curve = Easing.createSimpleCurve(2.971129f, 0.0f);

        tween.runAction ( wheelBackground, UTweenAction.Ease ( curve, UTweenAction.RotateTo( time, new_angle ) ).then ( UTweenAction.CallFunc( onWheelStop ) ) );
    }

    void onWheelStop()
    {
        animation_running = false;

        NGUITools.PlaySound( categorySelectSound );

        EachSecond.waitSeconds ( 0.8f, onWheelResult );

        // The icon list is indexed by category, not by sector; the icon grows to 1.5 and back over
        // 0.5 s.
        UTweenable icon = categoryIcons[ category ];

        tween.runAction ( icon, UTweenAction.Ease ( Easing.EaseInBack, UTweenAction.ScaleTo( 0.25f, 1.5f ) ).then ( UTweenAction.Ease ( Easing.EaseOutBack, UTweenAction.ScaleTo ( 0.25f, 1.0f ) ) ) );
    }

    public void hideWheel()
    {
        tween.runAction(wheelBackground, UTweenAction.FadeToWidget(0.5f, 0.0f).then(UTweenAction.CallFunc(() => {

            // The object is deactivated only after the 0.5 s background fade. This also triggers
            // OnDisable, which stops Update's tracking.
            gameObject.SetActive(false);
        } )));
        tween.runAction(spinner, UTweenAction.FadeToWidget(0.5f, 0.0f));
    }

    void onWheelResult()
    {
        signalOnWheelEnd.Invoke ();
    }

    void onWheelClick()
    {
        if ( _spinner_enabled == false )
        {
            return;
        }

        setEnabled ( false );

        startWheelAnimation ();
    }


    public void setEnabled ( bool newEnabled )
    {
        _spinner_enabled = newEnabled;
        spinnerButton.isEnabled = newEnabled;
    }


    /// <summary>
    /// When false, the pointer turns half-transparent and both drag and button input are off; when
    /// true, it is fully opaque and both inputs are on.
    /// </summary>
    public void setClickable(bool clickable)
    {
        if (clickable == false)
        {
            spinner.setAlphaWidget ( 0.5f );
        }
        else
        {
            spinner.setAlphaWidget ( 1.0f );
        }


        _is_tracking_touch = clickable;

        setEnabled ( clickable );
    }
}
