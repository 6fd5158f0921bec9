namespace Device.VelnoRel.Common
{
}
