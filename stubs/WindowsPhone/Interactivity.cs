// Stand-in for Blend's System.Windows.Interactivity (Behavior<T> and Interaction.Behaviors).
// Written from this code base's callers.
using System;
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        public DependencyObject AssociatedObject { get; private set; }
        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
        /// <summary>
        /// Blend's Behavior throws when it is already attached to another object or is given an
        /// object that is not of its type; this stub checks neither.
        /// </summary>
        public void Attach(DependencyObject dependencyObject) { AssociatedObject = dependencyObject; OnAttached(); }
        public void Detach() { OnDetaching(); AssociatedObject = null; }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected new T AssociatedObject { get { return (T)base.AssociatedObject; } }
    }

    public sealed class BehaviorCollection : Collection<Behavior>
    {
        readonly DependencyObject owner;
        internal BehaviorCollection(DependencyObject owner) { this.owner = owner; }
        protected override void InsertItem(int index, Behavior item) { base.InsertItem(index, item); item.Attach(owner); }
        protected override void RemoveItem(int index) { var b = this[index]; base.RemoveItem(index); b.Detach(); }
    }

    public static class Interaction
    {
        static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), null);

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var list = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (list == null) { list = new BehaviorCollection(obj); obj.SetValue(BehaviorsProperty, list); }
            return list;
        }
    }
}
