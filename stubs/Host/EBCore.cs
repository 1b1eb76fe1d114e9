// Stand-in for the host CAD program's EBCore, which can't be had here: the model database that the
// host hands to the plug-in, as plain data. Its UI calls each write one line to the console.
using System;
using GuiDB;

namespace EBCore
{
    public class EBDB
    {
        public GuiLineStyleManage LineStyleManage = new GuiLineStyleManage();
        public GuiTextStyleManage TextStyleManage = new GuiTextStyleManage();
        public View2D ActivView2D = new View2D();
        bool progressBarOn;

        public void UICmdLine(string text, object sender, string command)
        {
            Console.WriteLine(command + ": " + text);
        }

        public void UIProgressBarOnOff()
        {
            progressBarOn = !progressBarOn;
            Console.WriteLine(progressBarOn ? "progress bar on" : "progress bar off");
        }

        public void UIProgressBarSet(int percent)
        {
            Console.WriteLine("progress " + percent + "%");
        }

        public void UIGuideDialog(string text)
        {
            Console.WriteLine("dialog: " + text);
        }
    }

    // The active 2D view on screen.
    public class View2D
    {
        public GuiView GView = new GuiView();
    }
}
