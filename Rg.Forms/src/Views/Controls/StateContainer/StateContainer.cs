/*
 * Picks the view to show from six bindable properties: State chooses one of five StateCondition
 * slots, and the chosen condition's Content becomes the container's Content. All six properties
 * share one change callback that repeats this lookup. Switching State or replacing any condition
 * therefore re-evaluates what is shown, and the container is emptied when the current state's slot
 * is null.
 */
using Rg.Forms.Enumerables.StateContainer;
using Xamarin.Forms;

namespace Rg.Forms.Views.Controls.StateContainer
{
    /// <summary>
    /// Shows the content of the condition set for the current <see cref="State"/>; a state
    /// without a condition shows nothing.
    /// </summary>
    public class StateContainer : ContentView
    {
        /// <summary>
        /// Loading is the default, but a change callback runs only when a value changes, so nothing
        /// is shown until one of these properties is set after construction.
        /// </summary>
        public static readonly BindableProperty StateProperty =
            BindableProperty.Create(nameof(State), typeof(States), typeof(StateContainer), States.Loading,
                propertyChanged: OnConditionChanged);

        public static readonly BindableProperty LoadingViewProperty =
            BindableProperty.Create(nameof(LoadingView), typeof(StateCondition), typeof(StateContainer), null,
                propertyChanged: OnConditionChanged);

        public static readonly BindableProperty NormalViewProperty =
            BindableProperty.Create(nameof(NormalView), typeof(StateCondition), typeof(StateContainer), null,
                propertyChanged: OnConditionChanged);

        public static readonly BindableProperty ErrorViewProperty =
            BindableProperty.Create(nameof(ErrorView), typeof(StateCondition), typeof(StateContainer), null,
                propertyChanged: OnConditionChanged);

        public static readonly BindableProperty NoInternetViewProperty =
            BindableProperty.Create(nameof(NoInternetView), typeof(StateCondition), typeof(StateContainer), null,
                propertyChanged: OnConditionChanged);

        public static readonly BindableProperty NoDataViewProperty =
            BindableProperty.Create(nameof(NoDataView), typeof(StateCondition), typeof(StateContainer), null,
                propertyChanged: OnConditionChanged);

        public States State
        {
            get { return (States)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }

        public StateCondition LoadingView
        {
            get { return (StateCondition)GetValue(LoadingViewProperty); }
            set { SetValue(LoadingViewProperty, value); }
        }

        public StateCondition NormalView
        {
            get { return (StateCondition)GetValue(NormalViewProperty); }
            set { SetValue(NormalViewProperty, value); }
        }

        public StateCondition ErrorView
        {
            get { return (StateCondition)GetValue(ErrorViewProperty); }
            set { SetValue(ErrorViewProperty, value); }
        }

        public StateCondition NoInternetView
        {
            get { return (StateCondition)GetValue(NoInternetViewProperty); }
            set { SetValue(NoInternetViewProperty, value); }
        }

        public StateCondition NoDataView
        {
            get { return (StateCondition)GetValue(NoDataViewProperty); }
            set { SetValue(NoDataViewProperty, value); }
        }

        /// <summary>
        /// The condition set for the state, or null.
        /// </summary>
        private StateCondition GetCondition(States state)
        {
            // Each state maps to exactly one slot; a value outside the five named states yields
            // null and so an empty container.
            switch (state)
            {
                case States.Loading:
                    return LoadingView;
                case States.Normal:
                    return NormalView;
                case States.Error:
                    return ErrorView;
                case States.NoInternet:
                    return NoInternetView;
                case States.NoData:
                    return NoDataView;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only setting one of the six properties reaches this lookup; changes inside a condition
        /// object after it is set are not watched here.
        /// </summary>
        private static void OnConditionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var container = (StateContainer)bindable;
            // A null condition and a condition with null Content both end as null Content: with
            // State Error and ErrorView unset, whatever was shown is cleared.
            var content = container.GetCondition(container.State)?.Content;
            // Changing a slot other than the one in use leads to the same view again, and this
            // check skips assigning it back.
            if (!ReferenceEquals(container.Content, content))
            {
                container.Content = content;
            }
        }
    }
}
