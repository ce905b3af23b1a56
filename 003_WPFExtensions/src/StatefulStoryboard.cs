/*
 * Runs a named-state machine in which each state is a Storyboard child tagged with the attached
 * StateName and IsInitial values. Adding storyboards rebuilds StateNames and, while no state is
 * current, takes the current state from one marked initial. ChangeToState and its next, previous
 * and initial variants resolve a Storyboard, check it against the optional StateTransitions rules,
 * record and announce it as CurrentState, point it at Target and begin it. Next and previous
 * follow the order of Children and wrap around at either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Markup;

namespace WPF.Extensions
{
    /// <summary>
    /// Lists the states reachable from the state named StateName, and a StateName of "*" matches
    /// any current state in CanChangeToState. XAML content goes into Children.
    /// </summary>
    [ ContentProperty("Children") ]
    public class ValidStateTransitionFrom : FrameworkElement
    {
        private ObservableCollection<StateTransitionTo> children;
        
        public string StateName
        {
            get;
            set;
        }
        
        public ObservableCollection<StateTransitionTo> Children
        {
            get { return children; }
        }

        /// <summary>
        /// The collection is created here, so Children is never null when CanChangeToState counts
        /// it.
        /// </summary>
        public ValidStateTransitionFrom()
            : base()
        {
            children = new ObservableCollection<StateTransitionTo>();
        }
    }
	

	[ ContentProperty("Children") ]
	public class StatefulStoryboard : FrameworkElement, INotifyPropertyChanged
	{
        /// <summary>
        /// Registered as attached so it can be set on the Storyboard children, which are not
        /// StatefulStoryboard instances. It defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsInitialProperty =
            DependencyProperty.RegisterAttached("IsInitial", typeof(bool), typeof(StatefulStoryboard), new UIPropertyMetadata(false));
        
        /// <summary>
        /// Attached in the same way, so a storyboard with no name set reports the empty string.
        /// </summary>
        public static readonly DependencyProperty StateNameProperty =
            DependencyProperty.RegisterAttached("StateName", typeof(string), typeof(StatefulStoryboard), new UIPropertyMetadata(string.Empty));

        public bool IsInitial
        {
            get { return (bool)GetValue(IsInitialProperty); }
            set { SetValue(IsInitialProperty, value); }
        }

        public static bool GetIsInitial(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            return (bool)obj.GetValue(IsInitialProperty);
        }

        public static void SetIsInitial(DependencyObject obj, bool value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            obj.SetValue(IsInitialProperty, value);
        }

        public string StateName
        {
            get { return (string)GetValue(StateNameProperty); }
            set { SetValue(StateNameProperty, value); }
        }

        public static string GetStateName(DependencyObject obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            return (string)obj.GetValue(StateNameProperty);
        }

        public static void SetStateName(DependencyObject obj, string value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            obj.SetValue(StateNameProperty, value);
        }

        /// <summary>
        /// Yields null when the stored value is not a FrameworkElement.
        /// </summary>
        public FrameworkElement Target
        {
            get { return GetValue(TargetProperty) as FrameworkElement; }
            set { SetValue(TargetProperty, value); }
        }

        private ObservableCollection<Storyboard> children;

        public ObservableCollection<Storyboard> Children
        {
            get { return children; }
        }

        private ObservableCollection<ValidStateTransitionFrom> stateTransitions;

        public ObservableCollection<ValidStateTransitionFrom> StateTransitions
        {
            get { return stateTransitions; }
        }

        /// <summary>
        /// Refilled from Children on every collection change in the same order, so duplicate or
        /// empty names are kept as they are.
        /// </summary>
        private ObservableCollection<string> stateNames;

        public ObservableCollection<string> StateNames
        {
            get { return stateNames; }
        }

        /// <summary>
        /// Null until an initial storyboard is added or a ChangeToState call succeeds. Only code in
        /// this class sets it.
        /// </summary>
        private string currentState;

        public string CurrentState
        {
            get { return currentState; }
        }

        public static readonly DependencyProperty TargetProperty =
            DependencyProperty.Register("Target", typeof(FrameworkElement), typeof(StatefulStoryboard), new UIPropertyMetadata(null));

        public StatefulStoryboard() : base()
        {
            stateNames = new ObservableCollection<string>();
            stateTransitions = new ObservableCollection<ValidStateTransitionFrom>();
            children = new ObservableCollection<Storyboard>();
            // Without this handler, StateNames and the automatic initial state would never be
            // filled.
            children.CollectionChanged += children_CollectionChanged;
        }

        private void children_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // This runs only while no state is current. If several added items in one batch are
            // marked initial, the last of them wins.
            if (string.IsNullOrEmpty(currentState) && e.NewItems != null && e.NewItems.Count > 0)
            {
                foreach (object obj in e.NewItems)
                {
                    Storyboard sb = obj as Storyboard;

                    if (GetIsInitial(sb))
                    {
                        currentState = GetStateName(sb);
                    }
                }
            }
            // The list is cleared and refilled rather than patched, so removals, replacements and
            // moves also show up.
            stateNames.Clear();
            foreach (Storyboard sb in children)
            {
                stateNames.Add(GetStateName(sb));
            }
        }

        /// <summary>
        /// Returns true when at least one child carries the given name.
        /// </summary>
        private bool ContainsState(string state)
        {
            IEnumerable<Storyboard> matches = from s in children
                                              where GetStateName(s) == state
                                              select s;
            return matches.Count() > 0;
        }

        /// <summary>
        /// Returns the first child with that name, so a later duplicate can't be reached by name.
        /// Returns null when no child matches.
        /// </summary>
        private Storyboard GetState(string state)
        {
            IEnumerable<Storyboard> matches = from s in children
                                              where GetStateName(s) == state
                                              select s;
            return matches.FirstOrDefault();
        }

        private Storyboard GetInitialState()
        {
            foreach (Storyboard sb in Children)
            {
                if (GetIsInitial(sb))
                {
                    return sb;
                }
            }
            return null;
        }

        /// <summary>
        /// An unknown state starts from the initial storyboard instead, and the method returns null
        /// if there is none. For example, with three children and the start at index 2, 2 + 1 &gt;=
        /// 3, so it wraps to children[0].
        /// </summary>
        private Storyboard GetNextState(string state)
        {
            Storyboard sb = GetState(state);
            if (sb == null)
            {
                sb = GetInitialState();
                if (sb == null)
                    return null;
            }


            int index = children.IndexOf(sb);
            if (index + 1 >= children.Count)
            {
                return children[0];
            }
            return children[index + 1];

        }

        /// <summary>
        /// Mirrors GetNextState. For example, at index 0, 0 - 1 &lt; 0, so with three children it
        /// wraps to children[2].
        /// </summary>
        private Storyboard GetPreviousState(string state)
        {
            Storyboard sb = GetState(state);
            if (sb == null)
            {
                sb = GetInitialState();
                if (sb == null)
                    return null;
            }


            int index = children.IndexOf(sb);
            if (index - 1 < 0)
            {
                return children[children.Count - 1];
            }
            return children[index - 1];
        }

		public void ChangeToState(string state)
		{
			// The empty string is rejected with ArgumentNullException as well.
			if (string.IsNullOrEmpty(state))
				throw new ArgumentNullException("state");
			// Asking for the current state does nothing and does not restart its animation.
			if (currentState == state)
				return;
			// If no child has that name, GetState returns null and the overload throws
			// ArgumentNullException.
			ChangeToState(GetState(state));
		}
		
		public void ChangeToState(Storyboard state)
		{
			if (state == null)
				throw new ArgumentNullException("state");
            string new_state = GetStateName(state);
            if (currentState == new_state)
				return;
            // A disallowed transition returns silently, so the caller gets no error.
            if (!CanChangeToState(new_state))
                return;
            // The state is recorded and announced before the animation starts.
            currentState = new_state;
			RaisePropertyChanged("CurrentState");
			// Copies this element's Target into the storyboard's attached Storyboard.Target, so
			// that element is the one animated.
			state.SetValue(Storyboard.TargetProperty, GetValue(TargetProperty));
			state.Begin();
		}

        /// <summary>
        /// Throws InvalidOperationException when no child is marked initial.
        /// </summary>
        public void ChangeToInitialState()
        {
            Storyboard sb = GetInitialState();
            if (sb == null)
                throw new System.InvalidOperationException("Initial state was not found");
            ChangeToState(sb);
        }

        public void ChangeToNextState()
        {
            // With no current state and no initial storyboard, or with no children at all, this
            // gets null, and ChangeToState throws ArgumentNullException.
            Storyboard sb = GetNextState(currentState);
            ChangeToState(sb);
        }

        public void ChangeToPreviousState()
        {
            Storyboard sb = GetPreviousState(currentState);
            ChangeToState(sb);
        }

        /// <summary>
        /// With no rules, every state is allowed. Otherwise a rule whose StateName equals
        /// currentState or "*" must list the target in its Children. For example, a single rule
        /// from "A" to "B" allows A to B but refuses B to A.
        /// </summary>
        private bool CanChangeToState(string state)
		{
            if (string.IsNullOrEmpty(state))
                throw new ArgumentNullException("state");
            if (stateTransitions.Count == 0)
                return true;
            return stateTransitions.Count(t => (t.StateName == currentState || t.StateName == "*")
                && t.Children.Count(st => st.StateName == state) > 0) > 0;
		}
		
		public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
        	// Copying to a local means a handler removed between the null check and the call can't
        	// cause a call on null.
        	PropertyChangedEventHandler handler = PropertyChanged;
        	if (handler != null)
        		handler(this, new PropertyChangedEventArgs(propertyName));
        }        
	}
}
