/*
 * Names one target state that a ValidStateTransitionFrom entry allows moving to.
 */
using System.Windows;

namespace WPF.Extensions
{
    public class StateTransitionTo : FrameworkElement
    {
        public string StateName
        {
            get;
            set;
        }
    }
}
