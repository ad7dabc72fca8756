/*
 * Shows each camera's stitching calibration result after training and records which follow-up the
 * user chooses. The constructor fills up to six trainer views from the documents in order, hides
 * the unused boxes, then sets the heading and disables the apply buttons if any calibration failed
 * or any trainer cannot run its optimized result. Each button handler stores a choice and closes
 * the form, so callers read TrainingDialogResult after the form closes.
 */
using BottomScanSetupTool.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BottomScanSetupTool
{
  public partial class TrainingResultsView : Form
  {
    /// <summary>
    /// Keeps its default value if the form is closed without using one of the four buttons.
    /// </summary>
    public TrainingDialogResult TrainingDialogResult;

    public TrainingResultsView(IReadOnlyList<DeviceDocument> documents)
    {
      InitializeComponent();

      List<StitchingTrainerView> trainers = new List<StitchingTrainerView>()
      {
        Camera1Trainer,
        Camera2Trainer,
        Camera3Trainer,
        Camera4Trainer,
        Camera5Trainer,
        Camera6Trainer
      };

      List<GroupBox> boxes = new List<GroupBox>() 
      {
        CamGroupBox1,
        CamGroupBox2,
        CamGroupBox3,
        CamGroupBox4,
        CamGroupBox5,
        CamGroupBox6
      };


      // With four documents, boxes 5 and 6 are hidden; documents past the sixth get no view.
      for (int i = 0; i < trainers.Count; i++)
      {
        if (i < documents.Count)
        {
          trainers[i].PopulateData(documents[i].StitcherCalibrationResult, documents[i].Camera.Parameters.TransY.GetValueOrDefault());
          boxes[i].Text = documents[i].DeviceName;
        }
        else
          boxes[i].Visible = false;
      }

      // Checks every document, including any past the sixth, and an empty list counts as passing.
      if (!documents.All(document => document.StitcherCalibrationResult.Pass))
      {
        StitchersLabel.Text = "Training Failed";
        UsePerformButton.Enabled = false;
        ContinueTrainingButton.Enabled = false;

        foreach (StitchingTrainerView trainer in trainers)
          trainer.SetOptimizedVisible(false);
      }
      else if (trainers.Any(trainer => !trainer.IsOkayToRunOptimized()))
      {
        StitchersLabel.Text = "Optimizations Failed";

        foreach (StitchingTrainerView trainer in trainers.Where(trainer => !trainer.IsOkayToRunOptimized()))
        {
          trainer.ClearOptimizedTransY();
          UsePerformButton.Enabled = false;
          ContinueTrainingButton.Enabled = false;
        }
      }
      else
      {
        StitchersLabel.Text = "Training Complete";
      }
    }

    private void IgnoreButton_Click(object sender, EventArgs e)
    {
      TrainingDialogResult = TrainingDialogResult.IgnoreOptimized;
      Close();
    }

    private void IgnoreAndContinueButton_Click(object sender, EventArgs e)
    {
      TrainingDialogResult = TrainingDialogResult.IgnoreOptimizedApplyRuntime;
      Close();
    }

    private void ContinueTrainingButton_Click(object sender, EventArgs e)
    {
      TrainingDialogResult = TrainingDialogResult.ApplyOptimizedAndContinueTraining;
      Close();
    }

    private void UsePerformButton_Click(object sender, EventArgs e)
    {
      TrainingDialogResult = TrainingDialogResult.ApplyOptimizedAndRuntime;
      Close();
    }
	}
}
