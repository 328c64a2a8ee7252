/*
 * Checks that Tools menu choices made in one HTMLView show up in the next one created: Large size
 * replaces Medium, and ClearType and Fit To Window keep their toggled state.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace CHMReader.Tests
{
	public class HTMLViewTests
	{
		private static bool IsChecked(HTMLView view, string item)
		{
			return ((MenuItem) Sample.Field(view, item)).Checked;
		}

		[Fact]
		public void ToolsChoicesComeBackInANewView()
		{
			HTMLView view = new HTMLView();
			// The toggles are noted inverted before clicking, so the test holds whatever their
			// starting state was.
			bool clearType = !IsChecked(view, "mnuClearType");
			bool fitToWindow = !IsChecked(view, "mnuFitToWindow");
			((MenuItem) Sample.Field(view, "mnuLarge")).PerformClick();
			((MenuItem) Sample.Field(view, "mnuClearType")).PerformClick();
			((MenuItem) Sample.Field(view, "mnuFitToWindow")).PerformClick();
			view.Dispose();

			HTMLView next = new HTMLView();
			Assert.True(IsChecked(next, "mnuLarge"));
			Assert.False(IsChecked(next, "mnuMedium"));
			Assert.Equal(clearType, IsChecked(next, "mnuClearType"));
			Assert.Equal(fitToWindow, IsChecked(next, "mnuFitToWindow"));
			next.Dispose();
		}
	}
}
