namespace ValteRel
{
    public interface IValteRelLibFactory
    {
        IValteRelLib CreateValteRelLib(IValteRelEvents events);
    }
}
