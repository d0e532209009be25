namespace SolreDor.Commons.Phone.Silverlight.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;

	/// <summary>
	/// Custom manipulation container that supports zooming, swiping, and
	/// simple press and release. It introduces no delays and makes managing
	/// altered touch capture easier.
	/// </summary>
	public class PhoneManipulationContainer : Grid
	{
		#region Fields

		/// <summary>
		/// Identifies the PropagateManipulation dependency property.
		/// </summary>
		public static readonly DependencyProperty PropagateManipulationProperty = DependencyProperty.Register(
			"PropagateManipulation",
			typeof(bool),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(false));

		/// <summary>
		/// Identifies the SwipeTolerance dependency property.
		/// </summary>
		public static readonly DependencyProperty SwipeToleranceProperty = DependencyProperty.Register(
			"SwipeTolerance",
			typeof(int),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(112));

		/// <summary>
		/// Identifies the ZoomOutCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomOutCommandProperty = DependencyProperty.Register(
			"ZoomOutCommand",
			typeof(ICommand),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ZoomOutCommandParameter dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomOutCommandParameterProperty = DependencyProperty.Register(
			"ZoomOutCommandParameter",
			typeof(object),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ZoomInCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomInCommandProperty = DependencyProperty.Register(
			"ZoomInCommand",
			typeof(ICommand),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the ZoomInCommandParameter dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomInCommandParameterProperty = DependencyProperty.Register(
			"ZoomInCommandParameter",
			typeof(object),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the SwipeLeftCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty SwipeLeftCommandProperty = DependencyProperty.Register(
			"SwipeLeftCommand",
			typeof(ICommand),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the SwipeLeftCommandParameter dependency property.
		/// </summary>
		public static readonly DependencyProperty SwipeLeftCommandParameterProperty = DependencyProperty.Register(
			"SwipeLeftCommandParameter",
			typeof(object),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));


		/// <summary>
		/// Identifies the SwipeRightCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty SwipeRightCommandProperty = DependencyProperty.Register(
			"SwipedRightCommand",
			typeof(ICommand),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the SwipeRightCommandParameter dependency property.
		/// </summary>
		public static readonly DependencyProperty SwipeRightCommandParameterProperty = DependencyProperty.Register(
			"SwipedRightCommandParameter",
			typeof(object),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TouchUpCommand dependency property.
		/// </summary>
		public static readonly DependencyProperty TouchUpCommandProperty = DependencyProperty.Register(
			"TouchUpCommand",
			typeof(ICommand),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Identifies the TouchUpCommandParameter dependency property.
		/// </summary>
		public static readonly DependencyProperty TouchUpCommandParameterProperty = DependencyProperty.Register(
			"TouchUpCommandParameter",
			typeof(object),
			typeof(PhoneManipulationContainer),
			new PropertyMetadata(null));

		/// <summary>
		/// Indicates whether the zoom direction was in
		/// </summary>
		private bool _zoomedIn = false;

		/// <summary>
		/// Indicates if zoom direction (in or out) was detectable
		/// </summary>
		private bool _zoomOccured = false;

		/// <summary>
		/// Indicates if manipulation has started
		/// </summary>
		private bool _manipStarted = false;

		/// <summary>
		/// Indicates if a swipe occured
		/// </summary>
		private bool _swipeOccured = false;

		/// <summary>
		/// Indicates whether the swipe direction was left
		/// </summary>
		private bool _swipeLeft = false;
		#endregion Fields

		#region Properties

		/// <summary>
		/// Gets or sets a System.Boolean which indicates whether manipulation
		/// events should continue to event handlers further up the visual tree.
		/// </summary>
		public bool PropagateManipulation
		{
			get { return (bool)GetValue(PropagateManipulationProperty); }
			set { SetValue(PropagateManipulationProperty, value); }
		}

		/// <summary>
		/// Gets or sets a System.Int32 indicating the distance beyond which a drag
		/// should be interpreted as a swipe.
		/// </summary>
		public int SwipeTolerance
		{
			get { return (int)GetValue(SwipeToleranceProperty); }
			set { SetValue(SwipeToleranceProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command to execute when a zoomed out event occurs.
		/// </summary>
		public ICommand ZoomOutCommand
		{
			get { return (ICommand)GetValue(ZoomOutCommandProperty); }
			set { SetValue(ZoomOutCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command parameter to pass when a zoomed out event occurs.
		/// </summary>
		public object ZoomOutCommandParameter
		{
			get { return GetValue(ZoomOutCommandParameterProperty); }
			set { SetValue(ZoomOutCommandParameterProperty, value); }
		}


		/// <summary>
		/// Gets or sets a the command to execute when a zoomed in event occurs.
		/// </summary>
		public ICommand ZoomInCommand
		{
			get { return (ICommand)GetValue(ZoomInCommandProperty); }
			set { SetValue(ZoomInCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command parameter to pass when a zoomed in event occurs.
		/// </summary>
		public object ZoomInCommandParameter
		{
			get { return GetValue(ZoomInCommandParameterProperty); }
			set { SetValue(ZoomInCommandParameterProperty, value); }
		}


		/// <summary>
		/// Gets or sets a the command to execute when  a swiped left event occurs.
		/// </summary>
		public ICommand SwipeLeftCommand
		{
			get { return (ICommand)GetValue(SwipeLeftCommandProperty); }
			set { SetValue(SwipeLeftCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command parameter to pass when a swiped left event occurs.
		/// </summary>
		public object SwipeLeftCommandParameter
		{
			get { return GetValue(SwipeLeftCommandParameterProperty); }
			set { SetValue(SwipeLeftCommandParameterProperty, value); }
		}


		/// <summary>
		/// Gets or sets a the command to execute when a swiped right event occurs.
		/// </summary>
		public ICommand SwipedRightCommand
		{
			get { return (ICommand)GetValue(SwipeRightCommandProperty); }
			set { SetValue(SwipeRightCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command parameter to pass when a swiped right event occurs.
		/// </summary>
		public object SwipedRightCommandParameter
		{
			get { return GetValue(SwipeRightCommandParameterProperty); }
			set { SetValue(SwipeRightCommandParameterProperty, value); }
		}


		/// <summary>
		/// Gets or sets a the command to execute when a touch up event occurs without swipe/zoom.
		/// </summary>
		public ICommand TouchUpCommand
		{
			get { return (ICommand)GetValue(TouchUpCommandProperty); }
			set { SetValue(TouchUpCommandProperty, value); }
		}

		/// <summary>
		/// Gets or sets a the command parameter to pass when a touch up event occurs without swipe/zoom.
		/// </summary>
		public object TouchUpCommandParameter
		{
			get { return GetValue(TouchUpCommandParameterProperty); }
			set { SetValue(TouchUpCommandParameterProperty, value); }
		}
		#endregion Properties

		#region Events

		/// <summary>
		/// Occurs when zoomed out detected. 
		/// </summary>
		/// <remarks>A ZoomOut command is also available.</remarks>
		public event RoutedEventHandler ZoomedOut;

		/// <summary>
		/// Raises the ZoomedOut event. 
		/// </summary>
		private void RaiseZoomedOut()
		{
			if (ZoomedOut != null)
			{
				ZoomedOut(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Occurs when zoomed in detected.
		/// </summary>
		/// <remarks>A ZoomIn command is also available.</remarks>
		public event RoutedEventHandler ZoomedIn;

		/// <summary>
		/// Raises the ZoomedIn event.
		/// </summary>
		private void RaiseZoomedIn()
		{
			if (ZoomedIn != null)
			{
				ZoomedIn(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Occurs when an swipe left is detected. 
		/// </summary>
		/// <remarks>A SwipeLeft command is also available.</remarks>
		public event RoutedEventHandler SwipedLeft;

		/// <summary>
		/// Raises the SwipedLeft event.
		/// </summary>
		private void RaiseSwipedLeft()
		{
			if (SwipedLeft != null)
			{
				SwipedLeft(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Occurs when an swipe right is detected.
		/// </summary>
		/// <remarks>A SwipeRight command is also available.</remarks>
		public event RoutedEventHandler SwipedRight;

		/// <summary>
		/// Raises the SwipedRight event. 
		/// </summary>
		private void RaiseSwipedRight()
		{
			if (SwipedRight != null)
			{
				SwipedRight(this, new RoutedEventArgs());
			}
		}

		/// <summary>
		/// Occurs when simple touch down and release detected. 
		/// </summary>
		/// <remarks>
		/// TouchUp command is also available.
		/// Only occurs if swipe/zoom not detected
		/// </remarks>
		public event RoutedEventHandler SimpleTouch;

		/// <summary>
		/// Raises the SimpleTouch event.
		/// </summary>
		private void RaiseSimpleTouch()
		{
			if (SimpleTouch != null)
			{
				SimpleTouch(this, new RoutedEventArgs());
			}
		}
		#endregion Events

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the PhoneManipulationContainer class.
		/// </summary>
		public PhoneManipulationContainer()
		{
			this.Loaded += new RoutedEventHandler(PhoneManipulationContainer_Loaded);
		}
		#endregion Constructor

		#region Methods

		/// <summary>
		/// Hooks up event handlers after loading completes
		/// </summary>
		/// <param name="sender">Object which raised the event.</param>
		/// <param name="e">Event Arguments.</param>
		private void PhoneManipulationContainer_Loaded(object sender, RoutedEventArgs e)
		{
			// The handlers are attached on Loaded, not in the constructor. Removing them first keeps
			// a Loaded raised again, for example after the control is removed and re-added, from
			// attaching them twice.
			ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(PhoneManipulationContainer_ManipulationCompleted);
			ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(PhoneManipulationContainer_ManipulationDelta);
			ManipulationStarted -= new EventHandler<ManipulationStartedEventArgs>(PhoneManipulationContainer_ManipulationStarted);
			ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(PhoneManipulationContainer_ManipulationCompleted);
			ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(PhoneManipulationContainer_ManipulationDelta);
			ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(PhoneManipulationContainer_ManipulationStarted);
		}

		/// <summary>
		/// Zoom or drag is occuring. 
		/// </summary>
		/// <param name="sender">Object which raised the event.</param>
		/// <param name="e">Holds zoomed or dragged values.</param>
		private void PhoneManipulationContainer_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
		{
			// Inner capture is released only on the first delta after a start. Releasing it on
			// every delta would walk the visual tree for each movement step.
			if (_manipStarted)
			{
				_manipStarted = false;
				// Releases capture from the touched element up to this container, so an inner
				// control holding capture cannot keep the rest of the gesture from this container.
				KillMouseCapture(e.OriginalSource, this);
			}

			// Only Scale.X is read, so a pinch is judged by its horizontal axis alone. A value of
			// exactly 0.0 counts as no zoom; any other value, including exactly 1.0, counts as a
			// zoom and then falls to the zoom-out branch because it is not below 1.0.
			if (e.CumulativeManipulation.Scale.X == 0.0)
			{
				_zoomOccured = false; //scale is perfect, no zoom
			}
			else
			{
				_zoomOccured = true; 
				// A cumulative scale below 1.0, fingers moving together, is what this container
				// reports as zoomed in. For example, 0.8 raises ZoomedIn and 1.25 raises
				// ZoomedOut.
				if (e.CumulativeManipulation.Scale.X < 1.0)
				{
					_zoomedIn = true;
				}
				else 
				{
					_zoomedIn = false;
				}
			}

			// Zero is tested apart from the tolerance so that a delta with no horizontal movement
			// always clears the swipe flag, whatever SwipeTolerance holds.
			if (e.CumulativeManipulation.Translation.X == 0.0)
			{
				_swipeOccured = false;
			}
			else if ((e.CumulativeManipulation.Translation.X > SwipeTolerance) || (e.CumulativeManipulation.Translation.X < -SwipeTolerance))
			{
				_swipeOccured = true;
				// A positive X translation, finger moving right, is recorded as a swipe right; a
				// negative one as a swipe left.
				if (e.CumulativeManipulation.Translation.X > 0.0)
				{
					_swipeLeft = false;
				}
				else 
				{
					_swipeLeft = true;
				}
			}
			else
			{
				_swipeOccured = false;
			}

			// With PropagateManipulation false, the default, the manipulation is marked handled
			// and outer elements do not receive it.
			e.Handled = !PropagateManipulation;
		}

		/// <summary>
		/// Zoom or drag completed, execute command and throw event.
		/// </summary>
		/// <param name="sender">Object which raised the event.</param>
		/// <param name="e">Holds zoomed or dragged values.</param>
		private void PhoneManipulationContainer_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
		{
			// Zoom is checked first, but it does not exclude a swipe: one gesture that both scaled
			// and passed the tolerance raises a zoom event and a swipe event, in that order.
			if (_zoomOccured)
			{
				if (_zoomedIn)
				{
					// The event is raised before the command runs, so handlers see the gesture
					// before any bound view-model action.
					RaiseZoomedIn();
					// CanExecute is asked with the same parameter that is later passed to Execute.
					// A null command or a false answer skips the command, but the event above is
					// still raised.
					if (ZoomInCommand != null && ZoomInCommand.CanExecute(ZoomInCommandParameter))
					{
						ZoomInCommand.Execute(ZoomInCommandParameter);
					}
				}
				else
				{
					RaiseZoomedOut();
					if (ZoomOutCommand != null && ZoomOutCommand.CanExecute(ZoomOutCommandParameter))
					{
						ZoomOutCommand.Execute(ZoomOutCommandParameter);
					}
				}

				// _zoomOccured stays set so that the touch test below skips a zoom;
				// ManipulationStarted clears it and _swipeOccured before the next gesture.
				_zoomedIn = false;
			}

			if (_swipeOccured)
			{
				if (_swipeLeft)
				{
					RaiseSwipedLeft();
					if (SwipeLeftCommand != null && SwipeLeftCommand.CanExecute(SwipeLeftCommandParameter))
					{
						SwipeLeftCommand.Execute(SwipeLeftCommandParameter);
					}
				}
				else
				{
					RaiseSwipedRight();
					if (SwipedRightCommand != null && SwipedRightCommand.CanExecute(SwipedRightCommandParameter))
					{
						SwipedRightCommand.Execute(SwipedRightCommandParameter);
					}
				}
			}

			// Only a touch with neither a swipe nor a zoom counts as a simple touch.
			if (!_swipeOccured && !_zoomOccured)
			{
				// RaiseSimpleTouch repeats this null test, so the outer check only saves the call.
				if (SimpleTouch != null)
				{
					RaiseSimpleTouch();
				}

				if (TouchUpCommand != null && TouchUpCommand.CanExecute(TouchUpCommandParameter))
				{
					TouchUpCommand.Execute(TouchUpCommandParameter);
				}
			}

			// Ends any capture this container holds so the next touch starts with no capture left
			// over from this gesture.
			ReleaseMouseCapture();

			e.Handled = !PropagateManipulation;
		}

		/// <summary>
		/// Manipulation has started, reset internal variables.
		/// </summary>
		/// <param name="sender">Object which raised the event.</param>
		/// <param name="e">Event Arguments.</param>
		private void PhoneManipulationContainer_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
		{
			// Setting this flag makes the next delta release inner capture once. The zoom and
			// swipe results are reset so a plain tap after an earlier gesture is reported as
			// SimpleTouch.
			_manipStarted = true;
			_zoomOccured = false;
			_swipeOccured = false;
			
			e.Handled = !PropagateManipulation;
		}

		/// <summary>
		/// Released mouse capture of any child elements.
		/// </summary>
		/// <param name="originalSource">Original item which was interacted with.</param>
		/// <param name="container">Container which has been resized or dragged.</param>
		private void KillMouseCapture(object originalSource, object container)
		{
			//fixing broken capture control (Toolkit Contol blocking zoom)
			for (UIElement uiElement = originalSource as UIElement; uiElement != null && uiElement != container; uiElement = VisualTreeHelper.GetParent(uiElement) as UIElement)
			{
				// Each element between the touched source and this container gives up capture. The
				// walk stops at the container or at a parent that is not a UIElement.
				uiElement.ReleaseMouseCapture();
			}
		}
		#endregion Methods
	}
}
