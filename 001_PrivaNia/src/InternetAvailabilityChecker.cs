/*
 * Checks connectivity by sending a GET request to the given URL and reporting true only when it
 * completes without a network or HTTP error. The coroutine runs on the MonoBehaviour passed to the
 * constructor, so the result arrives on a later frame.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace PrivaNia
{
	public class InternetAvailabilityChecker
	{
		private MonoBehaviour monoBehaviour;

		public InternetAvailabilityChecker(MonoBehaviour monoBehaviour)
		{
			this.monoBehaviour = monoBehaviour;
		}

		public void CheckInternetConnection(string urlToPing, Action<bool> result)
		{
			// A null or empty URL reports false at once, without sending any request.
			if (string.IsNullOrEmpty(urlToPing))
			{
				result.Invoke(false);
				return;
			}

			monoBehaviour.StartCoroutine(CheckInternetConnectionCoroutine(urlToPing, result));
		}

		private IEnumerator CheckInternetConnectionCoroutine(string url, Action<bool> result)
		{
			using (var request = UnityWebRequest.Get(url))
			{
				yield return request.SendWebRequest();

				if (request.isNetworkError || request.isHttpError)
				{
					result.Invoke(false);
				}
				else
				{
					result.Invoke(true);
				}
			}
		}
	}
}
