// Stand-in for Microsoft.Xaml.Behaviors.Wpf: Behavior<T>, triggers and actions, attached in XAML
// through Interaction.Behaviors and Interaction.Triggers.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsPrefix("http://schemas.microsoft.com/xaml/behaviors", "b")]

namespace Microsoft.Xaml.Behaviors
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    /// <summary>Base of behaviors, triggers and actions: remembers the object it is attached to.</summary>
    public abstract class AttachedObject : Animatable, IAttachedObject
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal AttachedObject(Type associatedType) { _associatedType = associatedType; }

        protected DependencyObject AssociatedObject => _associatedObject;
        DependencyObject IAttachedObject.AssociatedObject => _associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject) return;
            if (_associatedObject != null) throw new InvalidOperationException(GetType().Name + " is already attached.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(GetType().Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
            _associatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null) return;
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachedObject
    {
        internal Behavior(Type associatedType) : base(associatedType) { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    public abstract class TriggerAction : AttachedObject
    {
        internal TriggerAction(Type associatedType) : base(associatedType) { }
        internal void CallInvoke(object parameter) => Invoke(parameter);
        protected abstract void Invoke(object parameter);
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected TriggerAction() : base(typeof(T)) { }
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachedObject
    {
        internal TriggerBase(Type associatedType) : base(associatedType) { Actions = new TriggerActionCollection(); }

        public TriggerActionCollection Actions { get; }

        /// <summary>
        /// Every action runs in collection order. Unlike the library, no PreviewInvoke event is
        /// raised that could cancel the run, and no action can be disabled through IsEnabled.
        /// </summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }

        protected override void OnAttached() => Actions.Attach(AssociatedObject);
        protected override void OnDetaching() => Actions.Detach();
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected TriggerBase() : base(typeof(T)) { }
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Runs its actions, with the event arguments, when the associated object raises EventName.</summary>
    public class EventTrigger : TriggerBase<DependencyObject>
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register(nameof(EventName), typeof(string), typeof(EventTrigger), new PropertyMetadata("Loaded"));

        private EventInfo _event;
        private Delegate _handler;

        public EventTrigger() { }
        public EventTrigger(string eventName) { EventName = eventName; }

        public string EventName { get => (string)GetValue(EventNameProperty); set => SetValue(EventNameProperty, value); }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The event is always looked up on the associated object itself, unlike the library,
            // whose SourceObject and SourceName can point the trigger at another element.
            _event = AssociatedObject.GetType().GetEvent(EventName)
                     ?? throw new ArgumentException("No event " + EventName + " on " + AssociatedObject.GetType().Name + ".");
            var invoke = _event.EventHandlerType.GetMethod("Invoke").GetParameters();
            var sender = System.Linq.Expressions.Expression.Parameter(invoke[0].ParameterType);
            var args = System.Linq.Expressions.Expression.Parameter(invoke[1].ParameterType);
            var body = System.Linq.Expressions.Expression.Call(System.Linq.Expressions.Expression.Constant(this),
                typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance), args);
            _handler = System.Linq.Expressions.Expression.Lambda(_event.EventHandlerType, body, sender, args).Compile();
            _event.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetaching()
        {
            _event?.RemoveEventHandler(AssociatedObject, _handler);
            _event = null;
            base.OnDetaching();
        }

        private void OnEvent(object eventArgs) => InvokeActions(eventArgs);
    }

    /// <summary>Executes Command with CommandParameter, or with the event arguments when PassEventArgsToCommand is set.</summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        /// <summary>
        /// This is a plain property in the stub, so unlike the library's dependency property it
        /// cannot be bound or styled in XAML.
        /// </summary>
        public bool PassEventArgsToCommand { get; set; }

        protected override void Invoke(object parameter)
        {
            var argument = CommandParameter ?? (PassEventArgsToCommand ? parameter : null);
            if (Command != null && Command.CanExecute(argument)) Command.Execute(argument);
        }
    }

    /// <summary>A collection whose items are attached to the object the collection is attached to.</summary>
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> _attached = new List<T>();

        internal AttachableCollection() { ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged; }

        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// If the collection is already attached elsewhere, the library throws. This stub
        /// overwrites AssociatedObject instead, though each item's own Attach still throws then.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            foreach (var item in this) item.Attach(dependencyObject);
        }

        public void Detach()
        {
            foreach (var item in this) item.Detach();
            AssociatedObject = null;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var item in _attached.Except(this).ToList())
            {
                _attached.Remove(item);
                item.Detach();
            }
            foreach (var item in this.Except(_attached).ToList())
            {
                _attached.Add(item);
                if (AssociatedObject != null) item.Attach(AssociatedObject);
            }
        }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType(), true);
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior> { }
    public sealed class TriggerCollection : AttachableCollection<TriggerBase> { }
    public sealed class TriggerActionCollection : AttachableCollection<TriggerAction> { }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new FrameworkPropertyMetadata(OnCollectionChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj) => GetCollection<BehaviorCollection>(obj, BehaviorsProperty);
        public static TriggerCollection GetTriggers(DependencyObject obj) => GetCollection<TriggerCollection>(obj, TriggersProperty);

        private static T GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : class, new()
        {
            var collection = (T)obj.GetValue(property);
            if (collection == null) obj.SetValue(property, collection = new T());
            return collection;
        }

        private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as IAttachedObject)?.Detach();
            (e.NewValue as IAttachedObject)?.Attach(d);
        }
    }
}
