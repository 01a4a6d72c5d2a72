/*
 * Chooses a list row template: ChannelListModel items get ChannelDataTemplate, and every other
 * item gets ProgramDataTemplate.
 */
using Xamarin.Forms;
using Valtevel.Models.Lists.Channels;

namespace Valtevel.Views.Templates.Channels
{
	public class ChannelsListDataTemplateSelector : DataTemplateSelector
	{
		public DataTemplate ChannelDataTemplate { get; set; }
		public DataTemplate ProgramDataTemplate { get; set; }

		protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
		{
			if(item is ChannelListModel)
			{
				return ChannelDataTemplate;
			}
			else
			{
				// Any item that is not a ChannelListModel, including null, lands here.
				return ProgramDataTemplate;
			}
		}
	}
}
