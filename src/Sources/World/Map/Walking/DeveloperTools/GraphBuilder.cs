using UnityEngine;

namespace Sources.World.Map.Walking.DeveloperTools
{
    using System.Collections.Generic;

    public class GraphBuilder
    {
        public static Graph readGraph(GameObject parent)
        {
            Graph graph = new Graph();
            Dictionary<int,GraphVertex> mapped = new Dictionary<int, GraphVertex>();
	   
            //читаем информацию о графе с помощью компонентов TrackPoint (точка пути)
            TrackPoint[] trackPoints = parent.GetComponentsInChildren<TrackPoint>();
	
            //создаем вершины графа (GraphVertex) и разносим их по изометрическим координатам
            foreach (TrackPoint trackPoint in trackPoints) {
                if (trackPoint!=null && trackPoint.neighboors!=null && trackPoint.neighboors.Count>0) {
                    GraphVertex graphVertex = graph.createVertex(trackPoint.getIsoPosition());

                    graphVertex.minDay = trackPoint.minDay; //читаем минимальный день
                    graphVertex.heroId = (int) trackPoint.trackHero; //читаем hero-id

                    //если у компонента задан id, то назначаем его созданной вершине
                    if (!string.IsNullOrEmpty(trackPoint.trackId)) {

                        //проверяем задан ли id другой вершине (TrackPoint), если так то выбрасываем ошибку о не уникальности id (id должен быть уникальным)
                        GraphVertex oldGraphVertex = graph.getVertexByTrackId (trackPoint.trackId);
                        if (oldGraphVertex!=null) {
                            Debug.LogError(string.Format("Track ID duplicated: {0}", trackPoint.trackId));
                        }

                        graph.setTrackId(trackPoint.trackId, graphVertex);
                    }

                    //сохраняем созданую вершину для последующего создания ребер графа
                    mapped[trackPoint.GetInstanceID()]=graphVertex;
                }
            }

            //перечитываем все вершины и создаем между ними ребра
            foreach (TrackPoint trackPoint in trackPoints) {
                int id = trackPoint.GetInstanceID();
                if (mapped.ContainsKey(id)) {
                    GraphVertex graphVertex = mapped[id];
                    foreach (TrackPoint neighboor in trackPoint.neighboors) {
                        if (TrackPoint.isConnected(trackPoint, neighboor)) {
                            int neigboorId = neighboor.GetInstanceID();
                            if (mapped.ContainsKey(neigboorId)) {
                                graph.connectVertex(graphVertex, mapped[neigboorId]);
                            }
                        }
                    }
                }
            }

            return graph;
        }
    }
}
