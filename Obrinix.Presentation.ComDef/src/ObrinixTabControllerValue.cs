/*
 * Describes keyboard focus targets. Each group holds a list of elements with a Priority and an ID.
 * Each element records its GroupId, TabIndex, WPF element and optional handlers for direction keys
 * and Tab. Nothing here sorts by priority or tab index or links GroupId to ID.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Input;
namespace Obrinix.Presentation.ComDef
{
	public class ObrinixFocusElementsGroup
	{
		public int Priority { get; set; }

		public int ID { get; set; }

		public List<ObrinixFocusElement> ElementsList { get; set; }

		/// <summary>
		/// The list is kept by reference, not copied; id defaults to 1 when omitted.
		/// </summary>
		public ObrinixFocusElementsGroup(List<ObrinixFocusElement> elmentsList, int priority, int id = 1)
		{
			Priority = priority;
			ID = id;
			ElementsList = elmentsList;
		}
	}
	public class ObrinixFocusElement
	{
		public int GroupId { get; set; }

        public FrameworkElement Element { get; set; }

		public int TabIndex { get; set; }

		/// <summary>
		/// Public fields that stay null unless handlers are passed in, so callers must check before
		/// invoking them.
		/// </summary>
		public Action<KeyEventArgs> ElementDirectionFunction;

		public Action<CustomTabControlEventArgs> ElementTabFunction;

		public ObrinixFocusElement(int groupId, int tabIndex, FrameworkElement element, Action<KeyEventArgs> directionFunction = null, Action<CustomTabControlEventArgs> elementTabFunction = null)
		{
			GroupId = groupId;
			TabIndex = tabIndex;
			Element = element;
			ElementDirectionFunction = directionFunction;
			ElementTabFunction = elementTabFunction;
		}
	}
}
