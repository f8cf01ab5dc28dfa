namespace Foundation.Core.BusinessLayer.Commands
{
    public enum EnumBleOperation
    {
        /// <summary>
        /// Defines the action performed on the characteristics. Read refers to read a data from Hi Device
        /// </summary>
        Read,
        /// <summary>
        /// Defines the action performed on the characteristics. Write refers to write a data to Hi Device or write on any Bluetooth peripheral
        /// </summary>
        Write,
        /// <summary>
        /// Notify and Indicate carry no description, unlike Read and Write.
        /// </summary>
        Notify,
        Indicate,
    }

}
