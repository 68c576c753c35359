using SELSALIO.Modules;
using Xunit;

// What the logon screens offer besides logging on: the password reminder, the rules and the help.
public class RemindRulesTests
{
	static LGApplication app() { return LGApplication.app(); }

	// the reminder scene (from the logon scene) and the reminder modal send only a well-formed e-mail; one with
	// no account fails and stays; an account's e-mail is said to be sent, and they go back after a while: to the
	// logon scene, to the login modal
	[Fact]
	public void RemindPassword()
	{
		using (Harness h = new Harness())
		{
			string login = LGSEnterTests.register(h, "remind");
			app().session().logout();
			h.until<LGSEnter>().onLogonButtonPress();
			LGSLogon logon = h.until<LGSLogon>();
			logon.onRemindButtonPress();
			LGSRemind scene = h.until<LGSRemind>();
			scene.emailText.text = "";
			scene.onEmailValueChange("");
			Assert.False(scene.remindButton.interactable);
			scene.emailText.text = "nobody@mail.example";
			scene.onEmailValueChange(scene.emailText.text);
			Assert.True(scene.remindButton.interactable);
			scene.onRemindPress();
			Assert.True(h.runUntil(() => scene.resultText.text == "Fail"));
			h.wait(3);
			Assert.Same(scene, h.until<LGSRemind>());
			scene.emailText.text = login;
			scene.onEmailValueChange(scene.emailText.text);
			scene.onRemindPress();
			Assert.True(h.runUntil(() => scene.resultText.text == "Your password was sent to e-mail"));
			Assert.Same(logon, h.until<LGSLogon>(5));

			app().modalmanager().modalShow("LGVModalRemind", true);
			LGVModalRemind modal = h.modal<LGVModalRemind>();
			modal.onEmailValueChange("");
			Assert.False(modal.remindButton.interactable);
			modal.emailText.text = "nobody@mail.example";
			modal.onEmailValueChange(modal.emailText.text);
			modal.onRemindPress();
			Assert.True(h.runUntil(() => modal.resultText.text == "Fail"));
			modal.emailText.text = login;
			modal.onEmailValueChange(modal.emailText.text);
			modal.onRemindPress();
			Assert.True(h.runUntil(() => modal.resultText.text == "Your password was sent to e-mail"));
			h.modal<LGVModalLogin>();
			Assert.Equal(1, app().modalmanager().modalCount());
		}
	}

	// the rules from the quick logon, the help from the same scene, the rules modal from the register modal and
	// back to it
	[Fact]
	public void RulesAndHelp()
	{
		using (Harness h = new Harness())
		{
			h.until<LGSEnter>().onQuickButtonPress();
			h.until<LGSLogonQuick>().onRulesButtonPress();
			h.until<LGSRules>();
			Screens.navigator().sceneBack();
			h.until<LGSLogonQuick>().onInfoButtonPress();
			h.until<LGSHelp>();

			app().modalmanager().modalShow("LGVModalRegister", true);
			h.modal<LGVModalRegister>().onRulesButtonPress();
			h.modal<LGVModalRules>().onBackPress();
			h.modal<LGVModalRegister>();
			Assert.Equal(1, app().modalmanager().modalCount());
		}
	}

	// the Info button of the login, register and reminder modals, reached from the entry scene, shows the help,
	// whose back closes it
	[Fact]
	public void HelpFromTheModals()
	{
		using (Harness h = new Harness())
		{
			void closeHelp()
			{
				h.modal<LGVModalHelp>().onBackPress();
				Assert.Equal(0, app().modalmanager().modalCount());
				Assert.False(app().isBackButtonLock());
			}
			LGSEnter enter = h.until<LGSEnter>();
			enter.onEnterButtonPress();
			h.modal<LGVModalEnter>().onLoginPress();
			h.modal<LGVModalLogin>().onInfoButtonPress();
			closeHelp();
			enter.onEnterButtonPress();
			h.modal<LGVModalEnter>().onRegisterPress();
			h.modal<LGVModalRegister>().onInfoButtonPress();
			closeHelp();
			enter.onEnterButtonPress();
			h.modal<LGVModalEnter>().onLoginPress();
			h.modal<LGVModalLogin>().onRemindButtonPress();
			h.modal<LGVModalRemind>().onInfoButtonPress();
			closeHelp();
		}
	}
}
