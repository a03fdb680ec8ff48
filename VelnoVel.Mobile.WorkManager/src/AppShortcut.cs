/*
 * Defines the app's launcher shortcuts as fixed instances, each identified by a tag string, plus a
 * list of all of them that can look one up by tag. CreateWorkOrder is the only one, and its title
 * comes from AppResources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager
{
    public class AppShortcut : IEquatable<AppShortcut>
    {
        public static readonly AppShortcut CreateWorkOrder = new AppShortcut(TagCreateWorkOrder, AppResources.ButtonWorkOrderCreate);

        private const string TagCreateWorkOrder = "com.pelnenix.workmanager.shortcut_create_workorder";

        private AppShortcut(string tag, string title, string description = null)
        {
            Tag = tag;
            Title = title;
            Description = description;
        }

        public string Tag { get; }

        public string Title { get; }

        public string Description { get; }

        /// <summary>
        /// Two shortcuts are equal when their tags match; title and description are not compared.
        /// </summary>
        public bool Equals(AppShortcut other) => other != null && other.Tag == Tag;

        public override string ToString() => $"[{nameof(AppShortcut)}: Tag={Tag}]";
    }

    public class AppShortcuts : List<AppShortcut>
    {
        public AppShortcuts()
        {
            Add(AppShortcut.CreateWorkOrder);
        }

        /// <summary>
        /// Returns null when no shortcut has the given tag.
        /// </summary>
        public AppShortcut FindShortcut(string tag) => this.FirstOrDefault(s => s.Tag == tag);
    }
}
