/*
 * Holds one speed run's details: when it ran, who drove and crewed, the motor, boat and propeller
 * used, the top speed and peak acceleration reached, setup spacers, pin position and notes.
 */
namespace IRBSpeedApp.Models
{
    public class RunRecord
    {
        public DateTime Timestamp { get; set; }
        public string Driver { get; set; } = "";
        public string Crew { get; set; } = "";
        public string MotorNo { get; set; } = "";
        public string BoatRego { get; set; } = "";
        public double TopSpeed { get; set; }
        public double MaxAccel { get; set; }
        public string PropNo { get; set; } = "";
        public string Notes { get; set; } = "";
        /// <summary>
        /// New records start with pin 1, and every text property starts empty rather than null.
        /// </summary>
        public int PinNumber { get; set; } = 1;
        public string BrassSpacer { get; set; } = "";
        public string TransomSpacers { get; set; } = "";
    }
}
