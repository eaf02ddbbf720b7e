/*
 * Radio-button pad that lists the curve-fit choices and translates between a choice's name and its
 * radio index. cfList holds the names in the same order as the radio buttons, so SetRadio selects
 * a button by name and GetCurveFit maps an index back to its name.
 */
using System;
using System.Drawing;
using System.Collections;

namespace UIControls
{
	public class CurveFitPad : RadioBtnPad
	{
    ArrayList cfList = new ArrayList();

    public CurveFitPad()
    {
      Initialize("CurveFitPad.png", "", true);
      RadioHeight = 33;
      RadioTop = 38;
			cfList.Add("Measurement");
			cfList.Add("Linear Fit");
			cfList.Add("Quadratic Fit");
			cfList.Add("Cubic Fit");
			cfList.Add("2 Parameters");
			cfList.Add("4 Parameters");
			cfList.Add("Cubic Spline");
			cfList.Add("Point to Point");
			cfList.Add("Dose-Response");
			cfList.Add("OD 260/280");
			
      // Load Radio buttons
      foreach (string curveFit in cfList)
      {
        AddRadio(curveFit);
      }

      // Index 0 is Measurement, so that entry starts active.
      ActivateRadio(0);
    }

    protected override void SetLocation(SettingControl setting)
    {
      Location = new Point(220, -30);
    }

    public void SetRadio(string curveFit)
    {
      int index = cfList.IndexOf(curveFit);
      // A name that is not in the list is ignored, and the current selection stays as it is.
      if (index != -1)
      {
        ActivateRadio(index);
      }
    }

    public string GetCurveFit(int index)
    {
      if (index >= 0 && index < cfList.Count)
      {
        return cfList[index].ToString();
      }
      return "";
    }
	}
}
