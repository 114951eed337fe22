/*
 * Runs the tests' steps on one window thread beside the stand-in server, reaches the forms' own
 * handlers and controls, and answers the modal windows that a step opens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using AxSHDocVw;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Ui
{
    const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    static BlockingCollection<Action> _steps;

    /// <summary>
    /// Runs a test's step on the one thread that holds every window, as the program's own thread
    /// does, starting that thread and the stand-in server the first time.
    /// </summary>
    public static void run(Action step)
    {
        if (_steps == null)
        {
            Server.start();
            _steps = new BlockingCollection<Action>();
            Thread ui = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action next in _steps.GetConsumingEnumerable()) next();
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }
        Exception error = null;
        ManualResetEvent done = new ManualResetEvent(false);
        _steps.Add(() =>
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            done.Set();
        });
        done.WaitOne();
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    public static T get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, all).GetValue(target);
    }

    public static object call(object target, string method, params object[] args)
    {
        try
        {
            return target.GetType().GetMethod(method, all).Invoke(target, args);
        }
        catch (TargetInvocationException ex)
        {
            throw ex.InnerException;
        }
    }

    public static AxWebBrowser browser(TabPage page)
    {
        return (AxWebBrowser)page.Controls[0];
    }

    public static string url(TabPage page)
    {
        return ((mshtml.IHTMLDocument2)browser(page).Document).url;
    }

    /// <summary>Clicks the link with this text on the browser's page.</summary>
    public static void click(AxWebBrowser b, string text)
    {
        LinkLabel link = b.Controls[0].Controls.OfType<LinkLabel>().Single(l => l.Text == text);
        call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
    }

    /// <summary>Runs the step, closing each modal window it opens with the result; returns them.</summary>
    public static List<Form> answer(DialogResult result, Action step)
    {
        List<Form> shown = new List<Form>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && !shown.Contains(f)).ToList())
            {
                shown.Add(f);
                f.DialogResult = result;
            }
        };
        timer.Start();
        try
        {
            step();
        }
        finally
        {
            timer.Dispose();
        }
        return shown;
    }

    /// <summary>The text of a message box that answer returned.</summary>
    public static string message(Form box)
    {
        return get<string>(box, "msgbox_text");
    }

    public static void wait(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            Application.DoEvents();
            Thread.Sleep(25);
        }
        Assert.True(done());
    }
}
