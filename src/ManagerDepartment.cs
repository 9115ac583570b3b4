/// <summary>
/// Names three manager departments: floor is zero, elevator one, warehouse two.
/// </summary>
public enum ManagerDepartment
{
    floor,
    elevator,
    warehouse
}
