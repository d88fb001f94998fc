// Stand-in for Unity's GameObject (UnityEngine), for running the game's scripts headless on .NET.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		internal bool active = true;
		int objectLayer;
		string objectTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			Engine.Register(this);
			AddComponentInternal(typeof(Transform), false);
		}
		internal GameObject(string name, bool withTransform) {
			this.name = name;
			Engine.Register(this);
			if (withTransform) AddComponentInternal(typeof(Transform), false);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		/// <summary>
		/// Any int is kept here; Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get { return objectLayer; } set { objectLayer = value; } }
		/// <summary>
		/// This setter is internal and takes any string, whereas Unity's setter is public and
		/// throws for a tag not defined in the project.
		/// </summary>
		public string tag { get { return objectTag; } internal set { objectTag = value; } }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return active; } }
		/// <summary>
		/// Internal here, though Unity's activeInHierarchy is public.
		/// </summary>
		internal bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value) {
			if (value == active) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Engine.HierarchyActiveChanged(this, !was);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponentInternal(typeof(T), true); }

		Component AddComponentInternal(Type type, bool applyDefaults) {
			Component c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			if (applyDefaults) Serialization.ApplyDefaults(c);
			components.Add(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		internal Component GetComponent(Type type) { return components.FirstOrDefault(c => !IsNull(c) && type.IsInstanceOfType(c)); }
		internal T[] GetComponents<T>() { return components.Where(c => !IsNull(c)).OfType<T>().ToArray(); }

		public void SendMessage(string methodName) { Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { Messages.Send(this, methodName, null, false, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { Messages.Send(this, methodName, value, true, options); }

		public void SendMessageUpwards(string methodName) {
			var targets = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent) targets.Add(t.gameObject);
			Messages.SendTo(targets, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName) {
			Messages.SendTo(transform.SelfAndDescendants().Select(t => t.gameObject).ToList(), methodName, null, false, SendMessageOptions.RequireReceiver);
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
