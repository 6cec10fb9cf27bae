// The linked MeshComm.cs (Squad_Manager.General.Server) names "using MeshManager;" but uses none of its types;
// the RemoteViewer has no navigation mesh, so the namespace is only declared here.
namespace MeshManager
{
}
