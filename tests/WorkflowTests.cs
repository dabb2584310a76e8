/*
 * Tests the generic workflow engine with string step contents. The constructor builds a container
 * whose start step is a list of "welcome", a conditional "licence" step and "ready", plus final
 * steps for cancel, error and terminate. The tests move through it with the Command_ methods and
 * read the current step's content. The conditional reads the showLicence field each time it is
 * reached, so changing the field between commands changes the route.
 */
using System.Collections.Generic;
using Tortabex.Workflows;
using Xunit;

namespace Tortabex.Tests
{
    /// <summary>
    /// The workflow engine (Tortabex.Workflows) moving through a step list with conditional steps, and its ends.
    /// </summary>
    public class WorkflowTests
    {
        readonly WorkflowContainer<string> container = new WorkflowContainer<string>();
        readonly WorkflowStepList<string> list;
        /// <summary>
        /// Read by the conditional's lambda on every pass, in both directions.
        /// </summary>
        bool showLicence;

        public WorkflowTests()
        {
            list = new WorkflowStepList<string>(container);
            container.StartStep = list;
            list.Add(new WorkflowStepSingle<string>(container, "welcome"));
            // Only IfTrue is given; when the condition is false the step is passed over in either
            // direction.
            list.Add(new WorkflowStepConditional<string>(() => showLicence, container)
            { IfTrue = new WorkflowStepSingle<string>(container, "licence") });
            list.Add(new WorkflowStepSingle<string>(container, "ready"));
            container.Default_CancelStep = new WorkflowStepFinal<string>(container, "cancelled");
            container.Default_ErrorStep = new WorkflowStepFinal<string>(container, "error");
            // Running past the list's last step ends on this terminate step.
            container.Default_TerminateStep = new WorkflowStepFinal<string>(container, "success");
        }

        /// <summary>
        /// Null once the workflow has finished and no step is current.
        /// </summary>
        string Current => container.Current?.Content;

        [Fact]
        public void NextAndPreviousFollowTheConditionsThenTheListEndsOnTheTerminateStep()
        {
            var seen = new List<string>();
            var finished = 0;
            // Records every change, including the null that marks finishing.
            container.CurrentChanged += (s, e) => seen.Add(Current);
            container.Finished += (s, e) => finished++;

            container.Start();
            container.Command_Next();
            Assert.Equal("ready", Current);          // licence skipped: its condition is false
            showLicence = true;
            container.Command_Previous();
            Assert.Equal("licence", Current);        // the condition is read again on the way back
            container.Command_Previous();
            Assert.Equal("welcome", Current);
            container.Command_Next();
            container.Command_Next();
            container.Command_Next();
            Assert.Equal("success", Current);
            // Next on the final step finishes: nothing stays current and Finished is raised
            // exactly once.
            container.Command_Next();

            Assert.Null(container.Current);
            Assert.Equal(1, finished);
            // The trace shows the skip, the way back through licence, the second pass, success,
            // and the closing null.
            Assert.Equal(new[] { "welcome", "ready", "licence", "welcome", "licence", "ready", "success", null }, seen);
        }

        [Fact]
        public void BranchesGivenAfterTheConditionalIsInTheListStepBackPastIt()
        {
            // Index 1 is the conditional; branches assigned after it was added still take effect.
            var conditional = (WorkflowStepConditional<string>)list[1];
            conditional.IfTrue = new WorkflowStepSingle<string>(container, "licence");
            conditional.IfFalse = new WorkflowStepSingle<string>(container, "readme");
            foreach (var show in new[] { true, false })
            {
                showLicence = show;
                // Start enters the list again at "welcome" on each pass, so every case begins from
                // the same place.
                container.Start();
                container.Command_Next();
                Assert.Equal(show ? "licence" : "readme", Current);
                container.Command_Previous();
                Assert.Equal("welcome", Current);
            }
        }

        [Fact]
        public void CancelErrorAndTerminateGoToTheirEndStepsAndRefusedCommandsStay()
        {
            container.Start();
            // The flags are set on the current step, so the refused Next and Cancel leave
            // "welcome" current.
            container.Current.CanNext = false;
            container.Current.CanCancel = false;
            container.Command_Next();
            container.Command_Cancel();
            Assert.Equal("welcome", Current);

            container.Command_Error();               // error ignores the flags
            Assert.Equal("error", Current);
            container.Command_Previous();            // an end step without Previous finishes
            Assert.Null(container.Current);

            // Start works again after finishing. CanCancel is set again before Cancel because it
            // was cleared on the welcome step above.
            container.Start();
            container.Current.CanCancel = true;
            container.Command_Cancel();
            Assert.Equal("cancelled", Current);

            container.Start();
            container.Command_Terminate();
            Assert.Equal("success", Current);
        }
    }
}
