/*
 * Keeps a stack of GameScreens whose top is the screen in view, and switches screens by sliding
 * cameras. Show loads the target through GameScreen.Load. When loading finishes, LoadCompleted
 * activates the target and StartTransition offsets its camera, then tweens a value from zero to
 * one view width or height through the outgoing screen's BootStrap, and SlideCallBack moves both
 * cameras each frame. When the tween ends, AllTransitionsCompleted updates the stack and input.
 * The cameras, start positions, descriptor and future screen are shared fields set by Show and
 * StartTransition, so IsProcessing lets only one transition run at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Infrastructure.Screen
{
    class ScreenManager : Singleton<ScreenManager>
    {
        /// <summary>
        /// Registers the slide for each ordered pair of screens under the key from ToId, e.g. a
        /// screen with Id 2 moving to one with Id 5 uses key 20005. Dictionary.Add throws if the
        /// same pair is added twice, and a pair not listed here falls back through
        /// GetTransitionDescriptor.
        /// </summary>
        public ScreenManager()
        {
            var dict = new Dictionary<int, TransitionDescriptor>();
            // Entries that set no SlideDirection keep that field's enum default value.
            dict.Add(GameScreen.Menu.ToId(GameScreen.GamePlay), new TransitionDescriptor() { SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.GamePlay.ToId(GameScreen.Menu), new TransitionDescriptor() { SlideDirection = SlideDirection.Right, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.GamePlay.ToId(GameScreen.BidInput), new TransitionDescriptor() { SlideDirection = SlideDirection.Down, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.BidInput.ToId(GameScreen.GamePlay), new TransitionDescriptor() { SlideDirection = SlideDirection.Up, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.GamePlay.ToId(GameScreen.LastTrick), new TransitionDescriptor() { SlideDirection = SlideDirection.Down, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1});
            dict.Add(GameScreen.LastTrick.ToId(GameScreen.GamePlay), new TransitionDescriptor() { SlideDirection = SlideDirection.Up, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.GamePlay.ToId(GameScreen.Score), new TransitionDescriptor() { SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.Score.ToId(GameScreen.GamePlay), new TransitionDescriptor() { SlideDirection = SlideDirection.Right, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.Menu.ToId(GameScreen.Score), new TransitionDescriptor() { SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            dict.Add(GameScreen.Score.ToId(GameScreen.Menu), new TransitionDescriptor() { SlideDirection = SlideDirection.Right, SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 });
            TransitionDescriptors = dict;

            GameScreens = new Stack<GameScreen>();
            // Read once here; the float cast avoids integer division, e.g. 1920 by 1080 gives
            // about 1.778 rather than 1.
            Aspect = (float) UnityEngine.Screen.width/UnityEngine.Screen.height;
        }

        public void TransformX(Transform t)
        {
            t.SetLocalPositionX(TransformX(t.localPosition.x));
        }

        public float TransformX(float x)
        {
            return x;
        }

        private Dictionary<int, TransitionDescriptor> TransitionDescriptors;
        private Stack<GameScreen> GameScreens;
        private Camera camera1;
        private Camera camera2;
        private float camera1StartX;
        private float camera2StartX;
        private float camera1StartY;
        private float camera2StartY;

        public float Aspect;

        private TransitionDescriptor transitionDescriptor;
        private GameScreen futureScreen;

        private bool isProcessing;
        /// <summary>
        /// Set by Show and cleared only in AllTransitionsCompleted; while it is set, further Show
        /// calls return at once and are dropped, not queued.
        /// </summary>
        public bool IsProcessing
        {
            get { return isProcessing; }
            private set { isProcessing = value; }
        }

        /// <summary>
        /// Null when the stack is empty; the setter pushes rather than replaces, so the previous
        /// top stays beneath.
        /// </summary>
        public GameScreen TopScreen
        {
            get
            {
                if (GameScreens.Count == 0)
                    return null;
                return GameScreens.Peek();
            }
            set { GameScreens.Push(value); }
        }

        /// <summary>
        /// Height is fixed at 960 units, so an aspect of 1.5 gives a width of 1440.
        /// </summary>
        public float Width
        {
            get { return Aspect * Height; }
        }

        public float Height
        {
            get { return 960f; }
        }

        /// <summary>
        /// GameScreen.LoadComplete calls this after every load, but only the first screen to finish
        /// loading is pushed and given input; later calls find the stack non-empty and do nothing.
        /// </summary>
        public void ConditionalInitWithThisScreen(GameScreen gameScreen)
        {
            if (GameScreens.Count == 0)
            {
                GameScreens.Push(gameScreen);
                gameScreen.IsInputEnabled = true;
            }
        }

        /// <summary>
        /// Needs a top screen already on the stack, seeded by ConditionalInitWithThisScreen,
        /// because it reads TopScreen.Camera before anything else.
        /// </summary>
        public void Show(GameScreen screen, bool reload = false)
        {
            if (IsProcessing) return;
            IsProcessing = true;

            futureScreen = screen;

            // The outgoing camera is captured now; camera2 is read later in StartTransition,
            // because the target's Camera is only set once its level reports in through
            // LoadComplete.
            camera1 = TopScreen.Camera;
            // Input stays off on both screens until AllTransitionsCompleted enables it on the new
            // top.
            futureScreen.IsInputEnabled = false;
            TopScreen.IsInputEnabled = false;

            transitionDescriptor = GetTransitionDescriptor(screen);
            
            // The completion fires from GameScreen.LoadComplete: at once when the level is already
            // loaded, otherwise when the loaded level's BootStrap starts.
            Load(screen, dummy => LoadCompleted(screen), true, reload);
        }

        private void Load(GameScreen screen, Action<GameScreen> completion, bool show, bool reload = false)
        {
            screen.Load(completion, show, reload);
        }

        /// <summary>
        /// Positions the incoming camera one view away and starts the tween. The horizontal range
        /// is the orthographic view width, e.g. orthographicSize 480 and Aspect 1.5 give 480 * 2 *
        /// 1.5 = 1440; the vertical range is the view height, 960 for that size.
        /// </summary>
        private void StartTransition(GameScreen screen)
        {
            // When the current top is an overlay, the screen underneath is being revealed, so its
            // camera is not offset and only the overlay's camera moves away.
            var topScreenIsOverlay = TopScreen.IsOverlay;

            camera2 = screen.Camera;
            var range = 0f;
             
            switch (transitionDescriptor.SlideDirection)
            {
                case SlideDirection.Left:
                    range = camera2.orthographicSize * 2 * Aspect;
                    // Left and Right reset the outgoing camera's x to 0 first; Up and Down keep
                    // its current y.
                    camera1.SetLocalPositionX(0);
                    if (!topScreenIsOverlay)
                        camera2.SetLocalPositionX(-range);
                    break;
                case SlideDirection.Right:
                    range = camera2.orthographicSize * 2 * Aspect;
                    camera1.SetLocalPositionX(0);
                    if (!topScreenIsOverlay)
                        camera2.SetLocalPositionX(+range);
                    break;
                case SlideDirection.Up:
                    range = camera2.orthographicSize * 2;
                    if (!topScreenIsOverlay)
                        camera2.SetLocalPositionY(+range);
                    break;
                case SlideDirection.Down:
                    range = camera2.orthographicSize * 2;
                    if (!topScreenIsOverlay)
                        camera2.SetLocalPositionY(-range);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Start positions are read after the offsets so SlideCallBack can add the tween value
            // to them; e.g. Left with range 1440 moves camera2 from -1440 to 0 and camera1 from 0
            // to 1440.
            camera1StartX = camera1.transform.localPosition.x;
            camera2StartX = camera2.transform.localPosition.x;
            camera1StartY = camera1.transform.localPosition.y;
            camera2StartY = camera2.transform.localPosition.y;

            // The handlers go on the outgoing screen's BootStrap because that is the GameObject
            // the tween runs on; BootStrap forwards its SlideOnUpdate and SlideOnComplete calls to
            // them.
            TopScreen.BootStrap.SlideOnUpdateDelegate = SlideCallBack;
            TopScreen.BootStrap.SlideOnCompleteDelegate = SlideCompleted;
            
            // iTween calls SlideOnUpdate on the target GameObject each frame with the eased value
            // and SlideOnComplete once at the end; the time here is one second with
            // easeInOutQuint.
            iTween.ValueTo(TopScreen.BootStrap.gameObject, iTween.Hash("from", 0f, "to", range, "time", 1,"onupdate", "SlideOnUpdate", 
                "oncomplete", "SlideOnComplete", "easetype", iTween.EaseType.easeInOutQuint));
              

        }

        /// <summary>
        /// Activation restores the level's saved active states before the slide, so its contents
        /// are visible while its camera moves in.
        /// </summary>
        private void LoadCompleted(GameScreen screen)
        {
            screen.IsActive = true;
            StartTransition(screen);
        }

        private void SlideCompleted()
        {
            AllTransitionsCompleted();
        }

        /// <summary>
        /// Runs once the slide finishes. A non-overlay target replaces the old top, which is
        /// popped, loses input and is deactivated. An overlay target is pushed over the old screen,
        /// which stays active beneath it with input still off.
        /// </summary>
        private void AllTransitionsCompleted()
        {
            if (!futureScreen.IsOverlay)
            {
                var oldTopScreen = GameScreens.Pop();
                oldTopScreen.IsInputEnabled = false;
                oldTopScreen.IsActive = false;
            }

           GameScreens.Push(futureScreen);

            // IsProcessing is cleared before input returns, so a new Show is accepted by the time
            // the new screen can take input.
            IsProcessing = false;
           futureScreen.IsInputEnabled = true;
        }

        /// <summary>
        /// TopScreen here is still the outgoing screen, because the push happens only at
        /// completion. camera1 moves unless the target is an overlay, and camera2 moves unless the
        /// outgoing screen is an overlay, so opening an overlay slides only the overlay's camera in
        /// and closing one slides only the overlay's camera out. Up subtracts the value and Down
        /// adds it, e.g. camera2 placed at y 960 reaches 0 when the value hits 960.
        /// </summary>
        private void SlideCallBack(float value)
        {
            switch (transitionDescriptor.SlideDirection)
            {
                case SlideDirection.Left:
                    if(!futureScreen.IsOverlay)
                        camera1.SetLocalPositionX(camera1StartX + value);
                    if(!TopScreen.IsOverlay)
                        camera2.SetLocalPositionX(camera2StartX + value);
                    break;
                case SlideDirection.Right:
                    if(!futureScreen.IsOverlay)
                        camera1.SetLocalPositionX(camera1StartX - value);
                    if(!TopScreen.IsOverlay)
                        camera2.SetLocalPositionX(camera2StartX - value);
                    break;
                case SlideDirection.Up:
                    if(!futureScreen.IsOverlay)
                        camera1.SetLocalPositionY(camera1StartY - value);
                    if(!TopScreen.IsOverlay)
                        camera2.SetLocalPositionY(camera2StartY - value);
                    break;
                case SlideDirection.Down:
                    if(!futureScreen.IsOverlay)
                        camera1.SetLocalPositionY(camera1StartY + value);
                    if (!TopScreen.IsOverlay)
                        camera2.SetLocalPositionY(camera2StartY + value);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Tries the exact from-to pair first, then the opposite pair with its direction flipped,
        /// then Default. E.g. GamePlay to Score finds its own entry, while a pair registered only
        /// as B to A would return that slide reversed, so Up becomes Down.
        /// </summary>
        private TransitionDescriptor GetTransitionDescriptor(GameScreen screen)
        {
            TransitionDescriptor descriptor = null;
            
            TransitionDescriptors.TryGetValue(TopScreen.ToId(screen), out descriptor);
            if(descriptor != null) return descriptor;
            
            TransitionDescriptors.TryGetValue(screen.ToId(TopScreen), out descriptor);
            if (descriptor != null) return descriptor.Reverse();

            return TransitionDescriptor.Default;
        }
    }

    /// <summary>
    /// Describes one screen change: slide direction, ease and time, plus fade settings that the
    /// copy constructor carries along.
    /// </summary>
    public class TransitionDescriptor
    {
        public SlideDirection SlideDirection;
        public iTween.EaseType SlideEaseType;
        public float SlideTime;

        public bool HasFadeIn;
        public bool HasFadeOut;
        public iTween.EaseType EaseTypeFadeIn;
        public iTween.EaseType EaseTypeFadeOut;
        public float FadeInTime;
        public float FadeOutTime;

        public TransitionDescriptor()
        {
        }

        /// <summary>
        /// Copies every field, so Reverse can change the direction without altering the registered
        /// instance.
        /// </summary>
        public TransitionDescriptor(TransitionDescriptor prototype)
        {
            SlideDirection = prototype.SlideDirection;
            SlideEaseType = prototype.SlideEaseType;
            SlideTime = prototype.SlideTime;

            HasFadeIn = prototype.HasFadeIn;
            HasFadeOut = prototype.HasFadeOut;
            EaseTypeFadeIn = prototype.EaseTypeFadeIn;
            FadeInTime = prototype.FadeInTime;
            EaseTypeFadeOut = prototype.EaseTypeFadeOut;
            FadeOutTime = prototype.FadeOutTime;
        }

        /// <summary>
        /// Builds a new instance on each read, so changes to one result never reach the next.
        /// </summary>
        public static TransitionDescriptor Default
        {
            get
            {
                return new TransitionDescriptor() { SlideEaseType = iTween.EaseType.easeInOutQuint, SlideTime = 1 };
            }
        }

        /// <summary>
        /// Returns a flipped copy in which Left and Right swap and Up and Down swap; any other
        /// direction throws ArgumentOutOfRangeException.
        /// </summary>
        public TransitionDescriptor Reverse()
        {
            var result = new TransitionDescriptor(this);
            
            switch (SlideDirection)
            {
                case SlideDirection.Left:
                    result.SlideDirection = SlideDirection.Right;
                    break;
                case SlideDirection.Right:
                    result.SlideDirection = SlideDirection.Left;
                    break;
                case SlideDirection.Up:
                    result.SlideDirection = SlideDirection.Down;
                    break;
                case SlideDirection.Down:
                    result.SlideDirection = SlideDirection.Up;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }
    }
}
