/*
 * Starts the menu scene through Commands and checks dialogs: that their messages show, that their
 * buttons reach the given callbacks, that each callback runs once and may open the next dialog. It
 * also checks that the environment's material swap reaches its renderers only after the helper has
 * started. The shared writer collects command output, and the screen checks read from it.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Dialogs with their callbacks, and the environment's material swap.
public class DialogTests
{
    readonly StringWriter output = new StringWriter();


    [Fact]
    public void DialogsShowTheirMessageAndAnswerThroughTheirCallbacks()
    {
        Commands game = new Commands(output, false);
        Typed.Run(game, output, "wait 4");
        int yes = 0, no = 0, ok = 0;

        DialogManager.ShowConfirmationDialog("Sure?", () => yes++, () => no++);
        // Clicking a menu button while the dialog is up does not open the credits menu, so the
        // dialog blocks the menu beneath it.
        string screen = Typed.Run(game, output, "wait 0.5", "show", "click CreditsButton", "wait 0.5", "show");
        Assert.Contains("YesNoPanelText: Sure?", screen);
        Assert.DoesNotContain("menu CreditsMenu", screen);
        Typed.Run(game, output, "click YesNoYesButton", "wait 0.5");
        Assert.Equal(1, yes);
        // Answering Yes closes the dialog and leaves its canvas group fully transparent.
        Assert.False(DialogManager.inDialog);
        Assert.Equal(0f, DialogManager.instance.canvasGroup.alpha);

        DialogManager.ShowConfirmationDialog("Really?", () => yes++, () => no++);
        // No runs only the no callback, so yes stays at 1.
        Typed.Run(game, output, "wait 0.5", "click NoButton");
        Assert.Equal(new[] { 1, 1 }, new[] { yes, no });

        DialogManager.ShowErrorDialog("Broken", () => ok++);
        Assert.Contains("ErrorPanelText: Broken", Typed.Run(game, output, "wait 0.5", "show", "click ErrorYesButton"));
        DialogManager.ShowExceptionDialog("Thrown", () => ok++);
        Assert.Contains("ExceptionPanelText: Thrown", Typed.Run(game, output, "wait 0.5", "show", "click ExceptionYesButton"));
        Assert.Equal(2, ok);
    }

    [Fact]
    public void EachDialogCallbackRunsOnceAndMayShowTheNextDialog()
    {
        new Commands(output, false);
        int yes = 0;
        DialogManager.ShowConfirmationDialog("Sure?", () => yes++);
        DialogManager.instance.YesChosen();
        // A second YesChosen on the same dialog does nothing, so each callback fires at most once.
        DialogManager.instance.YesChosen();
        Assert.Equal(1, yes);

        // The yes callback opens an error dialog, and inDialog then stays true, so a dialog opened
        // from inside a callback is kept.
        DialogManager.ShowConfirmationDialog("Sure?", () => DialogManager.ShowErrorDialog("Then", () => yes++));
        DialogManager.instance.YesChosen();
        Assert.True(DialogManager.inDialog);
        // The next Yes answers the error dialog and runs its callback.
        DialogManager.instance.YesChosen();
        Assert.Equal(2, yes);
    }

    [Fact]
    public void MaterialSwapReachesEveryRendererOnlyAfterStart()
    {
        Commands game = new Commands(output, false);
        game.Execute("wait 1");
        EnvironmentShaderHelper environment = Object.FindObjectOfType<EnvironmentShaderHelper>();
        // A material with a null shader is enough here, because only references are compared.
        Material stone = new Material((Shader)null);
        // After a second the helper has started, so every renderer beneath it takes the new shared
        // material.
        environment.ChangeMaterial(stone);
        Assert.All(environment.GetComponentsInChildren<Renderer>(), renderer => Assert.Same(stone, renderer.sharedMaterial));

        // The fresh copy has not started yet, so its swap changes nothing and its renderers keep
        // stone.
        EnvironmentShaderHelper copy = Object.Instantiate(environment);
        copy.ChangeMaterial(new Material((Shader)null));
        Assert.All(copy.GetComponentsInChildren<Renderer>(), renderer => Assert.Same(stone, renderer.sharedMaterial));
    }
}
