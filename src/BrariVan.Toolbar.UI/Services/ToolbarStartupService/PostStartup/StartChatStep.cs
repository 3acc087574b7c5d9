/*
 * Initializes the chat client as a post-startup step. Perform awaits that initialization, so any
 * failure reaches the caller rather than being logged here.
 */
using BrariVan.Toolbar.Foundation.UI.Services.Chat;
using System;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
	internal sealed class StartChatStep : IPostStartupStep
	{
		private readonly IChatProcessManager _chatProcessManager;

		public StartChatStep(IChatProcessManager chatProcessManager) 
			=> _chatProcessManager = chatProcessManager;

		public async Task Perform(StartupContext startupContext) 
			=> await _chatProcessManager.InitializeChatClient();
	}
}
