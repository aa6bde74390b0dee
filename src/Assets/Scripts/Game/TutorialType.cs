// The tutorials: the first stage, the first one-way line, the first twice line.
public enum TutorialType
{
    Normal,
    OneWay,
    MultiLine
}
