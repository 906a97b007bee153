namespace TCar
{
    // the van: CarsControl.assignType takes it as a car's sub-controller (no van is in the scene)
    public class VanControl : CarSubControl
    {
    }
}
