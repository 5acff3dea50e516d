using System.Globalization;
using System.Reflection;
using Xunit.Sdk;

/// <summary>
/// Runs a test in the invariant culture that its numbers assume, and restores the culture after it.
/// </summary>
public class InvariantCultureAttribute : BeforeAfterTestAttribute
{
	CultureInfo m_culture;

	public override void Before(MethodInfo test)
	{
		m_culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
	}

	public override void After(MethodInfo test)
	{
		CultureInfo.CurrentCulture = m_culture;
	}
}
