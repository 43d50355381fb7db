using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The menu's feedback and the debug screenshots reach the stand-in of the studio's server, through http_proxy.
public class FeedbackTests : GameTest
{
	/// <summary>
	/// A new folder name per test instance, so the server's stored files from another test never
	/// show up in a count.
	/// </summary>
	private readonly string m_received = Path.Combine(Path.GetTempPath(), "souvenirs-feedback-" + Guid.NewGuid().ToString("N"));

	private static int FreePort()
	{
		// Port 0 makes the system pick an unused port, which is read back and released for the
		// server or the proxy setting to use.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Starts the server stand-in on a free loopback port (or only points the game at that port) and boots the game.
	private object StartServerAndGame(bool serverUp)
	{
		int port = FreePort();
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		object server = null;
		if (serverUp)
		{
			var app = FeedbackServerApp.Build(port, m_received);
			app.StartAsync().Wait();
			server = app;
		}
		BootGame();
		return server;
	}

	private static void StopServer(object server)
	{
		Environment.SetEnvironmentVariable("http_proxy", null);
		if (server != null)
		{
			((Microsoft.AspNetCore.Builder.WebApplication)server).StopAsync().Wait();
		}
	}

	private static void SendFeedback(string text)
	{
		// Escape opens the menu, whose feedback entry shows the comment field; the typed text
		// needs its own frame before send is clicked.
		Tap(KeyCode.Escape);
		Click(Line("feedback"));
		Assert.True(OnScreen(Line("commentDefaultText")));
		Host.Type(text);
		Host.RunFrames(1);
		Click(Line("send"));
	}

	[Fact]
	public void FeedbackIsSentAndStoredByTheServer()
	{
		object server = StartServerAndGame(true);
		try
		{
			SendFeedback("The ivy level is lovely.");
			Assert.True(OnScreen(Line("feedbackSending")));
			// One more frame after the sending text lets the reply arrive, and exactly one file
			// then holds the typed text.
			Host.RunFrames(1);
			Assert.True(OnScreen(Line("feedbackSent")));
			string[] stored = Directory.GetFiles(m_received);
			Assert.Single(stored);
			Assert.Equal("The ivy level is lovely.", File.ReadAllText(stored[0]));
		}
		finally
		{
			StopServer(server);
		}
	}

	[Fact]
	public void FeedbackWithNoServerShowsTheErrorAndLogsIt()
	{
		object server = StartServerAndGame(false);
		try
		{
			SendFeedback("Anyone there?");
			Host.RunFrames(1);
			Assert.True(OnScreen(Line("feedbackError")));
			Application.Quit();
			// With nothing listening on the port, the connection is refused, and that error ends
			// up in the game's log.
			Assert.Contains("refused", GameFile("log.txt"));
		}
		finally
		{
			StopServer(server);
		}
	}

	[Fact]
	public void ADebugScreenshotIsWrittenLoggedAndSentWithItsText()
	{
		object server = StartServerAndGame(true);
		try
		{
			Tap(KeyCode.F10);
			Assert.True(GameManager.getInstance().isGamePaused());
			Assert.True(OnScreen(Line("debugScreenshotDescription")));
			Host.Type("Stuck behind the door.");
			Host.RunFrames(1);
			Click(Line("send"));
			Assert.False(GameManager.getInstance().isGamePaused());
			// Sending resumes the game at once, while the upload may take up to 120 frames to
			// report success.
			Assert.True(RunUntil(() => OnScreen(Line("screenshotSent")), 120));

			string[] written = Directory.GetFiles(GameManager.getInstance().getBaseDirectory() + "screenshots", "*.png");
			Assert.Single(written);
			// The server keeps the screenshot's own file name, so the copy it received is compared
			// byte for byte with the one written.
			Assert.Equal(File.ReadAllBytes(written[0]), File.ReadAllBytes(Path.Combine(m_received, Path.GetFileName(written[0]))));
			Application.Quit();
			string log = GameFile("log.txt");
			Assert.Contains("Screenshot taken : " + Path.GetFileName(written[0]), log);
			Assert.Contains("state : onGround", log);
			Assert.Contains("Stuck behind the door.", log);
		}
		finally
		{
			StopServer(server);
		}
	}

	[Fact]
	public void F9AndF4AndTheTimelapseWritePngs()
	{
		BootGame();
		string baseDirectory = GameManager.getInstance().getBaseDirectory();
		Tap(KeyCode.F9);
		Host.RunFrames(1);
		Tap(KeyCode.F4);
		// F9 and F4 each write one screenshot.
		Assert.Equal(2, Directory.GetFiles(baseDirectory + "screenshots", "*.png").Length);
		byte[] png = File.ReadAllBytes(Directory.GetFiles(baseDirectory + "screenshots", "*.png")[0]);
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, new byte[] { png[0], png[1], png[2], png[3] });

		// Eleven times sixty frames give the timelapse time to write its two images, found under
		// the folder's subfolders.
		Host.RunFrames(60 * 11);
		Assert.Equal(2, Directory.GetFiles(baseDirectory + "timelapse", "*.png", SearchOption.AllDirectories).Length);
	}
}
