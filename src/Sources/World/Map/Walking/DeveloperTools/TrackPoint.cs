using System;
using System.Collections.Generic;
using Sources.World.Map.Isometry;
using UnityEngine;

namespace Sources.World.Map.Walking.DeveloperTools
{
    public class TrackPoint : MonoBehaviour
    {
        [HideInInspector]
        public List<TrackPoint> neighboors;
	
        public int minDay = 0; //минимальный день по которому разрешено ходить этой точке, значение задается на критерии комговщика

        public string trackId; //идентификатор точки, станет вершиной графа (GraphVertex) на которую можно ссылаться в коде c помощью id

        [Header("Hero Type")]
        public TrackHeroType trackHero = TrackHeroType.MainHero; //тип героя, которым можно будет ходить по данной вершине
	
        //отключает renderer (серый квадратик маркер) в игре (нет смысла выделять объект любого типа если нет озможности ходить по данной точые)
        public void Start() {
            var renderer = GetComponent<Renderer>();
            if (renderer!=null) {
                renderer.enabled = false;
            }
        }

        public bool hasNeighboorsConnect() {
            foreach (TrackPoint neighboor in neighboors) {
                if (isConnected(this, neighboor)) {
                    return true;
                }
            }
            return false;
        }

        private static bool isValid(TrackPoint a, TrackPoint b) {
            if (a!=null && b!=null && a!=b) {
                return true;
            }
            return false;
        }
	
        //если два объекта типа TrackPoint (точка пути) соединены, возвращает true иначе false
        public static bool isConnected(TrackPoint a, TrackPoint b) {
            if (isValid(a,b) && (b.neighboors.Contains(a) && a.neighboors.Contains(b))) {
                return true;
            }
            return false;
        }

        //соединяет два объекта типа TrackPoint (точка пути )
        public static void connect(TrackPoint a, TrackPoint b) {
            if (!isConnected(a, b) && isValid(a,b)) {
                a.neighboors.Add(b);
                b.neighboors.Add(a);
            }
        }

        public static void disconnect(TrackPoint a, TrackPoint b) {
            if (isValid(a, b)) {
                a.neighboors.Remove(b);
                b.neighboors.Remove(a);
            }
        }

        //возвращает изометричекую позицию TrackPointa
        public Vector3 getIsoPosition() {
            var isoTransform = GetComponent<IsoTransform>();
            return isoTransform.Position;
        }
    }
}
