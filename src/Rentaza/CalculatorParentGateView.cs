/*
 * A parent gate that asks a small multiplication and accepts up to two digits from on-screen
 * number keys. Enter compares the typed text with the product, reports Correct or Incorrect with
 * the problem text through the base event, and then passes or fails the gate. Cancel reports
 * Cancel before the base class closes the gate.
 */
using UnityEngine;

namespace Rentaza {
    public class CalculatorParentGateView : ParentGateView
    {
        public UILabel equationLabel;
        public UILabel solutionLabel;

        private int equationNumber1;
        private int equationNumber2;

        private void Start() 
        {
          InitMathProblem();
        }

        private void InitMathProblem()
        {
            // Random.Range on integers excludes its maximum, so this yields 2, 3 or 4. The else
            // branch then gives 3 or 4, so products run from 6 to 16.
            equationNumber1 = Random.Range(2, 5);
            if (equationNumber1 >= 5)
            {
                equationNumber2 = Random.Range(2, 4);
            }
            else
            {
                equationNumber2 = Random.Range(3, 5);
            }

            equationLabel.text = equationNumber1.ToString() + " x " + equationNumber2.ToString() + " =";
            solutionLabel.text = string.Empty;
        }

        private void HandleUserEnterValue(string enteredNumberString)
        {
            // Input is capped at two characters, which is enough for any product here; further key
            // presses are ignored.
            if (solutionLabel.text.Length < 2)
            {
                solutionLabel.text = solutionLabel.text + enteredNumberString;
            }
        }

        public void Handle0Press()
        {
            HandleUserEnterValue("0");
        }

        public void Handle1Press()
        {
            HandleUserEnterValue("1");
        }

        public void Handle2Press()
        {
            HandleUserEnterValue("2");
        }

        public void Handle3Press()
        {
            HandleUserEnterValue("3");
        }

        public void Handle4Press()
        {
            HandleUserEnterValue("4");
        }

        public void Handle5Press()
        {
            HandleUserEnterValue("5");
        }

        public void Handle6Press()
        {
            HandleUserEnterValue("6");
        }

        public void Handle7Press()
        {
            HandleUserEnterValue("7");
        }

        public void Handle8Press()
        {
            HandleUserEnterValue("8");
        }

        public void Handle9Press()
        {
            HandleUserEnterValue("9");
        }

        public void HandleEnterPress()
        {
            int equationSolution = equationNumber1 * equationNumber2;
            string solutionString = equationSolution.ToString();

            // The match is on exact text, so 4 x 3 needs 12. An entry with a leading zero, such as
            // 06 for 2 x 3, fails, and so does an empty entry.
            if (solutionString == solutionLabel.text)
            {
                RaiseOnMathEquationAction(MathEquationAction.Correct, equationNumber1.ToString() + " X " + equationNumber2.ToString());
                Success();
            }
            else
            {
                RaiseOnMathEquationAction(MathEquationAction.Incorrect, equationNumber1.ToString() + " X " + equationNumber2.ToString());
                Failure();
            }
        }

        public override void Cancel()
        {
            RaiseOnMathEquationAction(MathEquationAction.Cancel, equationNumber1.ToString() + " X " + equationNumber2.ToString());
            base.Cancel();
        }
    }
}
