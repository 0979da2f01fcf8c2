/*
 * Server operation that asks to start or stop logging, optionally naming the log file. A
 * parameterless instance has operation None and no filename.
 */
namespace GNSSServerProxy.Operations
{
    public class LoggingOperation : IServerOperation
    {
        #region public enum OperationType

        /// <summary>
        /// None is the first member, so it is also the value of an uninitialised field.
        /// </summary>
        public enum OperationType
        {
            None,
            Start,
            Stop,
        }

        #endregion

        public LoggingOperation()
        {
            this.Operation = OperationType.None;
            this.Filename = null;
        }

        /// <summary>
        /// Leaves Filename null, so the receiver of this operation must handle a missing file name.
        /// </summary>
        public LoggingOperation(OperationType operation)
        {
            this.Operation = operation;
            this.Filename = null;
        }

        public LoggingOperation(OperationType operation, string filename)
        {
            this.Operation = operation;
            this.Filename = filename;
        }

        public OperationType Operation { get; set; }

        public string Filename { get; set; }
    }
}
