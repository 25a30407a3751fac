namespace Rewired {
    /// <summary>
    /// Flight Pedals specific members.
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {
        /// <summary>
        /// Both pedals and the slide are read through the shared template axis type.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }
        IControllerTemplateAxis rightPedal { get; }
        IControllerTemplateAxis slide { get; }
    }
}
