/*
 * Lets Unity's event system deliver LanguageChanged calls to implementing components.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface ILanguageChanged : IEventSystemHandler {
	void LanguageChanged();
}
