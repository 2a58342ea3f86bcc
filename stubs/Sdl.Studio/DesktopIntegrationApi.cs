// Stand-in for Trados Studio's Sdl.Desktop.IntegrationApi (actions, ribbon groups, the application host and its
// controllers) and Sdl.Desktop.IntegrationApi.Extensions (the attributes that place actions in the ribbon and menus).
using System;
using System.Collections.Generic;

namespace Sdl.Desktop.IntegrationApi
{
    /// <summary>A command Studio shows as a button or menu item; Studio runs it when it is clicked.</summary>
    public abstract class AbstractAction
    {
        protected AbstractAction() { }

        public bool Enabled { get; set; } = true;
        public bool Available { get; set; } = true;
        public string Text { get; set; }
        public string ToolTipText { get; set; }

        /// <summary>What Studio does on a click: a disabled or hidden action does nothing.</summary>
        public void Run()
        {
            if (Enabled && Available) Execute();
        }

        protected abstract void Execute();
    }

    public abstract class AbstractRibbonGroup { }

    /// <summary>A view or service of the running Studio; one instance per type.</summary>
    public abstract class AbstractController { }

    public abstract class AbstractApplication
    {
        private readonly Dictionary<Type, AbstractController> _controllers = new Dictionary<Type, AbstractController>();

        public T GetController<T>() where T : AbstractController, new()
        {
            if (!_controllers.TryGetValue(typeof(T), out var controller))
                _controllers[typeof(T)] = controller = new T();
            return (T)controller;
        }
    }

    /// <summary>The running application, as the plug-in reaches it.</summary>
    public static class ApplicationHost<T> where T : AbstractApplication, new()
    {
        public static T Application { get; } = new T();
    }
}

namespace Sdl.Desktop.IntegrationApi.Extensions
{
    public enum DisplayType { Default, Normal, Small, Large }

    /// <summary>Declares an action; Name, Icon and Description are keys of the plug-in's PluginResources.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string id) { Id = id; }
        public ActionAttribute(string id, Type contextByType) : this(id) { ContextByType = contextByType; }

        public string Id { get; }
        public Type ContextByType { get; }
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Description { get; set; }
    }

    /// <summary>Places an action in a location (a ribbon group or a menu), at a z-order.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ActionLayoutAttribute : Attribute
    {
        public ActionLayoutAttribute(Type locationByType, uint zIndex = 0, DisplayType displayType = DisplayType.Default,
            string name = "", bool isSeparator = false)
        {
            LocationByType = locationByType;
            ZIndex = zIndex;
            DisplayType = displayType;
            Name = name;
            IsSeparator = isSeparator;
        }

        public Type LocationByType { get; }
        public uint ZIndex { get; }
        public DisplayType DisplayType { get; set; }
        public string Name { get; }
        public bool IsSeparator { get; }
    }

    /// <summary>Declares a ribbon group, shown while the view ContextByType is active.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonGroupAttribute : Attribute
    {
        public RibbonGroupAttribute(string id) { Id = id; }

        public string Id { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Type ContextByType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RibbonGroupLayoutAttribute : Attribute
    {
        public Type LocationByType { get; set; }
    }
}
