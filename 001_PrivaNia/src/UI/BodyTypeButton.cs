/*
 * Lets every Button found under this object report one body type chosen in the Inspector. The
 * buttons are gathered in Awake, hooked up in Start and unhooked in OnDestroy, and any click
 * raises OnBodyTypeSelected with that value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PrivaNia.UI
{
	public class BodyTypeButton : MonoBehaviour
	{
		[SerializeField]
		private BodyType bodyType;

		private Button[] buttons;

		public event Action<BodyType> OnBodyTypeSelected;
		
		private void Awake()
		{
			buttons = GetComponentsInChildren<Button>();
		}

		private void Start()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].onClick.AddListener( OnSelectBodyType );
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].onClick.RemoveListener( OnSelectBodyType );
			}
		}

		public void OnSelectBodyType()
		{
			OnBodyTypeSelected?.Invoke( bodyType );
		}
	}
}
