/*
 * Exposes one event that carries an ErrorData value together with a string array.
 */
using System;

namespace PrivaNia.Presentation
{
	public interface IThrowErrorView
	{
		event Action<ErrorData, string[]> OnErrorThrown;
	}
}
