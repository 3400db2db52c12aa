/*
 * Contract for a progress window: four state setters that each take a percent and text, quit and
 * hide calls, ordering and activation, modal display, and a factory delegate returned by Get.
 */
using System;
using System.Windows.Forms;

namespace Dorrilia.Office.AddIn.UI.Progress
{
    public delegate IProgressBar progressDelegate();

    public interface IProgressBar
    {
        bool IsQuiting { get; }
        void DownloadState(int percent, string info);
        void UpdateState(int percent, string info);
        void FindState(int percent, string info);
        void ReadState(int percent, string info);
        void Quit();

        void AttemptHide();

        progressDelegate Get();

        void SendFormToBack();
        void ActivateProgressBar();
        DialogResult ShowDialog();
    }
}
