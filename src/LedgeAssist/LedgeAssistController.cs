namespace LedgeAssist
{
}
